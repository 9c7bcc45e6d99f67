using System.Collections.Generic;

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
    public class XLColumnCollection
    {
        private XLSheet _sheet;
        private List<XLColumn> _list = new List<XLColumn>();
        private int _frozen;

        internal XLColumnCollection(XLSheet sheet)
        {
            _sheet = sheet;
        }
        /// <summary>Gets the number of columns.</summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>Gets the column at an index, or null past the last column.</summary>
        public XLColumn this[int index]
        {
            get { return index < _list.Count ? _list[index] : null; }
        }
        /// <summary>Gets or sets the number of columns frozen at the left.</summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = value; }
        }
        /// <summary>Appends a column.</summary>
        public XLColumn Add()
        {
            XLColumn col = new XLColumn();
            _list.Add(col);
            return col;
        }
        internal XLColumnCollection Clone(XLSheet sheet)
        {
            XLColumnCollection cols = new XLColumnCollection(sheet);
            cols._frozen = _frozen;
            cols._list = _list.ConvertAll(c => c.Clone());
            return cols;
        }
    }
}
