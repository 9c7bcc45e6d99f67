namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents a column on a sheet.
    /// </summary>
    public class XLColumn
    {
        private int _width = -1;
        private int _outlineLevel;
        private bool _visible = true;

        /// <summary>Gets or sets the width in twips; -1 for the sheet's default.</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        /// <summary>Gets or sets the outline level (0 to 7).</summary>
        public int OutlineLevel
        {
            get { return _outlineLevel; }
            set { _outlineLevel = value; }
        }
        /// <summary>Gets or sets whether the column is visible.</summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        internal XLColumn Clone()
        {
            return (XLColumn)MemberwiseClone();
        }
    }

    /// <summary>
    /// The columns of a sheet.
    /// </summary>
    public class XLColumnCollection : XLRowColCollection<XLColumn>
    {
        internal XLColumnCollection(XLSheet sheet)
        {
        }
        internal XLColumnCollection Clone(XLSheet sheet)
        {
            return CloneInto(new XLColumnCollection(sheet), c => c.Clone());
        }
    }
}
