using System.Collections.Generic;
using System.Text;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents a rectangular range of cells on a sheet.
    /// </summary>
    public class XLCellRange
    {
        private int _rowFrom, _rowTo, _colFrom, _colTo;

        /// <summary>
        /// Initializes a range from its first and last row and its first and last column.
        /// </summary>
        public XLCellRange(XLSheet sheet, int rowFrom, int rowTo, int colFrom, int colTo)
        {
            _rowFrom = rowFrom;
            _rowTo = rowTo;
            _colFrom = colFrom;
            _colTo = colTo;
        }
        /// <summary>Gets the first row.</summary>
        public int RowFrom
        {
            get { return _rowFrom; }
        }
        /// <summary>Gets the last row.</summary>
        public int RowTo
        {
            get { return _rowTo; }
        }
        /// <summary>Gets the first column.</summary>
        public int ColumnFrom
        {
            get { return _colFrom; }
        }
        /// <summary>Gets the last column.</summary>
        public int ColumnTo
        {
            get { return _colTo; }
        }
        /// <summary>Gets the range in A1 notation, e.g. "A1:C2".</summary>
        public override string ToString()
        {
            string s = CellName(_rowFrom, _colFrom);
            return _rowTo == _rowFrom && _colTo == _colFrom ? s : s + ":" + CellName(_rowTo, _colTo);
        }

        #region ** A1 notation
        internal static string ColumnName(int col)
        {
            StringBuilder sb = new StringBuilder();
            for (col++; col > 0; col = (col - 1) / 26)
            {
                sb.Insert(0, (char)('A' + (col - 1) % 26));
            }
            return sb.ToString();
        }
        internal static string CellName(int row, int col)
        {
            return ColumnName(col) + (row + 1);
        }
        // parses "B3" into row 2, column 1
        internal static bool ParseCell(string s, out int row, out int col)
        {
            int i = 0;
            row = col = 0;
            for (; i < s.Length && char.IsLetter(s[i]); i++)
            {
                col = col * 26 + char.ToUpperInvariant(s[i]) - 'A' + 1;
            }
            if (i == 0 || i == s.Length || !int.TryParse(s.Substring(i), out row))
            {
                return false;
            }
            row--;
            col--;
            return true;
        }
        internal static XLCellRange Parse(XLSheet sheet, string s)
        {
            string[] parts = s.Replace("$", "").Split(':');
            int r1, c1, r2, c2;
            if (!ParseCell(parts[0], out r1, out c1))
            {
                return null;
            }
            if (parts.Length < 2 || !ParseCell(parts[1], out r2, out c2))
            {
                r2 = r1;
                c2 = c1;
            }
            return new XLCellRange(sheet, r1, r2, c1, c2);
        }
        #endregion
    }

    /// <summary>
    /// A list of cell ranges, such as the merged or selected cells of a sheet.
    /// </summary>
    public class XLCellRangeCollection
    {
        private List<XLCellRange> _list = new List<XLCellRange>();

        internal XLCellRangeCollection(XLSheet sheet)
        {
        }
        /// <summary>Gets the number of ranges.</summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>Gets the range at an index.</summary>
        public XLCellRange this[int index]
        {
            get { return _list[index]; }
        }
        /// <summary>Adds a range.</summary>
        public void Add(XLCellRange range)
        {
            _list.Add(range);
        }
        /// <summary>Removes all ranges.</summary>
        public void Clear()
        {
            _list.Clear();
        }
        internal XLCellRangeCollection Clone(XLSheet sheet)
        {
            XLCellRangeCollection ranges = new XLCellRangeCollection(sheet);
            ranges._list = _list.ConvertAll(r => new XLCellRange(sheet, r.RowFrom, r.RowTo, r.ColumnFrom, r.ColumnTo));
            return ranges;
        }
        internal string ToSqref()
        {
            return string.Join(" ", _list.ConvertAll(r => r.ToString()));
        }
    }
}
