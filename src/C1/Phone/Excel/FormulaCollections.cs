using System.Collections.Generic;
using System.Xml.Linq;

namespace C1.Phone.Excel
{
    /// <summary>
    /// The shared formulas of a sheet while it loads: each index names the cell that holds the
    /// formula; the other cells of the group get it with their references moved.
    /// </summary>
    internal class SharedFormulaCollection
    {
        private XLSheet _sheet;
        private Dictionary<int, XLCellRange> _masters = new Dictionary<int, XLCellRange>();

        internal SharedFormulaCollection(XLSheet sheet)
        {
            _sheet = sheet;
        }
        internal void Add(int index, int row, int col)
        {
            _masters[index] = new XLCellRange(_sheet, row, row, col, col);
        }
        internal void Copy(int index, int row, int col)
        {
            XLCellRange m;
            if (_masters.TryGetValue(index, out m))
            {
                _sheet.CopyFormula(m.RowFrom, m.ColumnFrom, row, col);
            }
        }
    }

    /// <summary>
    /// The data tables (what-if tables) of a sheet: the formula element of each table's first
    /// cell, kept as read so that saving writes it back.
    /// </summary>
    internal class TableFormulaCollection : Dictionary<XLCell, XElement>
    {
        internal TableFormulaCollection(XLSheet sheet)
        {
        }
    }
}
