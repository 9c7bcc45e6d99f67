using System.Collections.Generic;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents a row on a sheet.
    /// </summary>
    public class XLRow
    {
        internal List<XLCell> _cells;
        private int _height = -1;
        private int _outlineLevel;
        private bool _visible = true;

        /// <summary>Gets or sets the height in twips (1/20 point); -1 for the sheet's default.</summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        /// <summary>Gets or sets the outline level (0 to 7).</summary>
        public int OutlineLevel
        {
            get { return _outlineLevel; }
            set { _outlineLevel = value; }
        }
        /// <summary>Gets or sets whether the row is visible.</summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        internal XLRow Clone(C1XLBook book)
        {
            XLRow row = (XLRow)MemberwiseClone();
            if (_cells != null)
            {
                row._cells = _cells.ConvertAll(c => c == null ? null : c.Clone(book));
            }
            return row;
        }
    }

    /// <summary>
    /// The rows of a sheet.
    /// </summary>
    public class XLRowCollection
    {
        private XLSheet _sheet;
        private List<XLRow> _list = new List<XLRow>();
        private int _frozen;

        internal XLRowCollection(XLSheet sheet)
        {
            _sheet = sheet;
        }
        /// <summary>Gets the number of rows.</summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>Gets the row at an index, or null past the last row.</summary>
        public XLRow this[int index]
        {
            get { return index < _list.Count ? _list[index] : null; }
        }
        /// <summary>Gets or sets the number of rows frozen at the top.</summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = value; }
        }
        /// <summary>Appends a row.</summary>
        public XLRow Add()
        {
            XLRow row = new XLRow();
            _list.Add(row);
            return row;
        }
        internal XLRowCollection Clone(XLSheet sheet)
        {
            XLRowCollection rows = new XLRowCollection(sheet);
            rows._frozen = _frozen;
            rows._list = _list.ConvertAll(r => r.Clone(sheet.Book));
            return rows;
        }
    }
}
