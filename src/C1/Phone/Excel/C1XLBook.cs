using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents an Excel workbook (.xlsx) with its sheets.
    /// </summary>
    public class C1XLBook
    {
        #region ** fields
        internal bool _loading;
        internal bool _use1904DateSystem;
        private XLSheetCollection _sheets;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new book with one empty sheet named "Sheet1".
        /// </summary>
        public C1XLBook()
        {
            _sheets = new XLSheetCollection(this);
            _sheets.Add();
        }
        #endregion

        #region ** object model
        /// <summary>Gets the collection of sheets in the book.</summary>
        public XLSheetCollection Sheets
        {
            get { return _sheets; }
        }
        /// <summary>Gets the number of rows a sheet can hold.</summary>
        public int MaxRows
        {
            get { return 1048576; }
        }
        /// <summary>Gets the number of columns a sheet can hold.</summary>
        public int MaxColumns
        {
            get { return 16384; }
        }
        // a character of the default font is 7 pixels, a pixel 15 twips
        internal float TwipsPerChar
        {
            get { return 105f; }
        }
        #endregion

        #region ** load/save
        /// <summary>
        /// Loads the book (all sheets and their data) from an .xlsx stream.
        /// </summary>
        public void Load(Stream stream)
        {
            Load(stream, true);
        }
        /// <summary>
        /// Loads the book from an .xlsx stream; without fillSheets only its sheet list, each sheet then by <see cref="XLSheet.Load(Stream, bool)"/>.
        /// </summary>
        public void Load(Stream stream, bool fillSheets)
        {
            _loading = true;
            try
            {
                new OpenXmlReader(this).Load(stream, fillSheets);
            }
            finally
            {
                if (fillSheets)
                {
                    FinishLoad();
                }
            }
        }
        /// <summary>
        /// Saves the book to a stream as .xlsx; the stream is left open.
        /// </summary>
        public void Save(Stream stream)
        {
            new OpenXmlWriter(this).Save(stream);
        }
        internal void FinishLoad()
        {
            if (_sheets.Count == 0)
            {
                _sheets.Add();
            }
            _loading = false;
        }
        #endregion

        #region ** implementation
        internal static string GetString(string msg)
        {
            return msg;
        }
        internal Color ColorFromIndex(short index)
        {
            return XLStyle.ColorFromIndex(index);
        }
        internal short IndexFromColor(Color color)
        {
            return XLStyle.IndexFromColor(color);
        }
        #endregion
    }

    /// <summary>
    /// The sheets of a <see cref="C1XLBook"/>.
    /// </summary>
    public class XLSheetCollection : IEnumerable<XLSheet>
    {
        private C1XLBook _book;
        private List<XLSheet> _list = new List<XLSheet>();

        internal XLSheetCollection(C1XLBook book)
        {
            _book = book;
        }
        /// <summary>Gets the number of sheets.</summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>Gets the sheet at an index.</summary>
        public XLSheet this[int index]
        {
            get { return _list[index]; }
        }
        /// <summary>Gets the sheet with a name (case-insensitive), or null.</summary>
        public XLSheet this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : _list[index];
            }
        }
        /// <summary>Gets whether the book has a sheet with this name.</summary>
        public bool Contains(string name)
        {
            return IndexOf(name) > -1;
        }
        /// <summary>Gets the index of a sheet, or -1.</summary>
        public int IndexOf(XLSheet sheet)
        {
            return _list.IndexOf(sheet);
        }
        /// <summary>Gets the index of the sheet with a name, or -1.</summary>
        public int IndexOf(string name)
        {
            return _list.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>Adds a new sheet with the next free name "SheetN".</summary>
        public XLSheet Add()
        {
            XLSheet sheet = new XLSheet(_book);
            _list.Add(sheet);
            return sheet;
        }
        /// <summary>Adds a new sheet with a name.</summary>
        public XLSheet Add(string name)
        {
            XLSheet sheet = new XLSheet(_book);
            sheet.Name = name;
            _list.Add(sheet);
            return sheet;
        }
        /// <summary>Adds a sheet that belongs to no book, such as a clone; its name must be free.</summary>
        public XLSheet Add(XLSheet sheet)
        {
            if (sheet.Book != null || Contains(sheet.Name))
            {
                throw new ArgumentException(C1XLBook.GetString("The sheet belongs to a book or its name is already in use."));
            }
            sheet._book = _book;
            _list.Add(sheet);
            return sheet;
        }
        internal void Clear()
        {
            _list.Clear();
        }
        /// <summary>Enumerates the sheets in order.</summary>
        public IEnumerator<XLSheet> GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
