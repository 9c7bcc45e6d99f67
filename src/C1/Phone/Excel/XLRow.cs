using System;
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
    /// The rows or the columns of a sheet.
    /// </summary>
    public class XLRowColCollection<T> where T : class, new()
    {
        private List<T> _list = new List<T>();
        private int _frozen;

        /// <summary>Gets the number of items.</summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>Gets the item at an index, or null past the last one.</summary>
        public T this[int index]
        {
            get { return index < _list.Count ? _list[index] : null; }
        }
        /// <summary>Gets or sets the number of rows frozen at the top, or of columns at the left.</summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = value; }
        }
        /// <summary>Appends an item.</summary>
        public T Add()
        {
            T item = new T();
            _list.Add(item);
            return item;
        }
        internal C CloneInto<C>(C copy, Converter<T, T> clone) where C : XLRowColCollection<T>
        {
            copy._frozen = _frozen;
            copy._list = _list.ConvertAll(clone);
            return copy;
        }
    }

    /// <summary>
    /// The rows of a sheet.
    /// </summary>
    public class XLRowCollection : XLRowColCollection<XLRow>
    {
        internal XLRowCollection(XLSheet sheet)
        {
        }
        internal XLRowCollection Clone(XLSheet sheet)
        {
            return CloneInto(new XLRowCollection(sheet), r => r.Clone(sheet.Book));
        }
    }
}
