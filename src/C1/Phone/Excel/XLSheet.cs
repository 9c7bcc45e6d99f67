using System.IO;
using C1.Phone.Excel.Tokens;
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text;
using C1.Phone.Zip;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents a worksheet within a workbook.
    /// </summary>
    public class XLSheet : ICloneable
    {
        #region ** fields
        internal C1XLBook _book;
        internal XLRowCollection _rows;
        internal XLColumnCollection _cols;
        internal XLCellRangeCollection _merged;
        internal XLPrintSettings _printSettings;
        internal XLCellRangeCollection _selected;

        // Infrequently changed properties
        internal byte _hidden;//0x00 - Visible.
        internal int _scale;//0x64 - Scaling factor.
        internal byte _sheetType;//0x00 - Worksheet.
        internal string _name;//Name.

        internal ushort _defRowHeight = 255;//255 in/20 points = 12.75 points - Height for unused rows.
        internal ushort _defRowHeightFlags;
        internal ushort _defColWidth;//8.43 characters - Width for unused columns.

        internal bool _locked;//false - Worksheet contents are not protected.
        internal bool _hideHeaders;//false - Display or not row and column headers.
        internal bool _hideGridLines;//false - Display or not gridlines.
        internal short _gridColor;//64 - The gridline color index.
        internal Color _tabColor; // OOXML attribute

        internal SharedFormulaCollection _sharedFormulas;
        internal TableFormulaCollection _tableFormulas;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="XLSheet"/> class. 
        /// </summary>
        /// <param name="book">Book to which this sheet belongs.</param>
        internal XLSheet(C1XLBook book)
        {
            if (book == null)
            {
                string msg = "Invalid parameter in XLSheet ctor ('book' must be non-null).";
                throw new ArgumentException(C1XLBook.GetString(msg));
            }
            _book = book;
            _name = NewSheetName(book);
            Init();
        }
        private void Init()
        {
            // 2355.2 is 9.2 times CHAR_WIDTH (256), so the default column width is stored in
            // 1/256-character units rather than in twips.
            _defColWidth = (ushort)(Math.Round(2355.2F));
            // 13 is kept in _defRowHeightFlags; the getter and setter for DefaultRowHeight never
            // read or write this field.
            _defRowHeightFlags = 13;
            _scale = 100;
            _sheetType = 0;
            _gridColor = 64;
            // An alpha of zero marks the tab color as unset. TabColor reports that case as
            // transparent white.
            _tabColor = Color.FromArgb(0, 255, 255, 255); // OOXML attribute
            _rows = new XLRowCollection(this);
            _cols = new XLColumnCollection(this);
            _merged = new XLCellRangeCollection(this);
            _selected = new XLCellRangeCollection(this);
            _sharedFormulas = new SharedFormulaCollection(this);
            _tableFormulas = new TableFormulaCollection(this);
            // A new sheet always starts with a single selection at cell A1, so SelectedCells is
            // never empty right after construction.
            _selected.Add(new XLCellRange(this, 0, 0, 0, 0));
        }
        #endregion

        #region ** cloning
        object ICloneable.Clone()
        {
            return Clone();
        }
        /// <summary>
        /// Creates a copy of this sheet.
        /// </summary>
        /// <returns>A copy of this sheet.</returns>
        /// <remarks>
        /// The copy is created by calling the
        /// <see cref="XLSheet.Clone(C1XLBook)"/> method using the original sheet's
        /// <see cref="XLSheet.Book"/> as a parameter; the copy is not attached to any book.
        /// </remarks>
        public XLSheet Clone()
        {
            XLSheet sheet = Clone(_book);
            // The copy is detached only after the internal clone has finished, so the row, column
            // and merged collections are built against a sheet that still has a book.
            sheet._book = null;
            return sheet;
        }
        internal XLSheet Clone(C1XLBook book)
        {
            // MemberwiseClone copies every field, including the same _sharedFormulas and
            // _tableFormulas instances. Rows, columns, merged and selected ranges and print settings
            // are replaced below; the formula collections stay shared with the source sheet.
            XLSheet sheet = (XLSheet)MemberwiseClone();
            sheet._book = book;
            sheet._rows = Rows.Clone(sheet);
            sheet._cols = Columns.Clone(sheet);
            sheet._merged = MergedCells.Clone(sheet);
            sheet._selected = SelectedCells.Clone(sheet);
            // The PrintSettings getter creates settings on demand. Because of that, this check
            // always passes, and the source sheet gets print settings as a side effect of being
            // cloned.
            if (PrintSettings != null)
            {
                sheet._printSettings = PrintSettings.Clone();
            }
            return sheet;
        }
        #endregion

        #region ** object model
        /// <summary>
        /// Gets a reference to the parent <see cref="C1XLBook"/>.
        /// </summary>
        public C1XLBook Book
        {
            get { return _book; }
        }
        /// <summary>Gets or sets the name of the sheet. </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }
                // Names must be 1 to 31 characters long and must not contain any character in
                // _badSheetNameChars.
                if (value == null || value.Length == 0 || value.Length > 31 || value.IndexOfAny(_badSheetNameChars) > -1)
                {
                    throw new ArgumentException(C1XLBook.GetString("Invalid sheet name."));
                }
                // Renaming a sheet to its current name is allowed, because the match found is this
                // sheet itself. The check is skipped for sheets that are not attached to a book.
                if (_book != null && _book.Sheets.Contains(value) && _book.Sheets[value] != this)
                {
                    throw new ArgumentException(C1XLBook.GetString("This sheet name is already in use."));
                }
                _name = value;
            }
        }
        /// <summary>Gets a collection that represents the rows on the worksheet. </summary>
        public XLRowCollection Rows
        {
            get { return _rows; }
        }
        /// <summary>Gets a collection that represents the columns on the worksheet. </summary>
        public XLColumnCollection Columns
        {
            get { return _cols; }
        }
        /// <summary>
        /// Gets a collection that represents the merged cells on the worksheet.
        /// </summary>
        public XLCellRangeCollection MergedCells
        {
            get { return _merged; }
        }
        /// <summary>
        /// Gets a collection that represents the currently selected cell ranges on the worksheet.
        /// </summary>
        public XLCellRangeCollection SelectedCells
        {
            get { return _selected; }
        }
        
        /// <summary>Gets or sets the height of unused rows.</summary>
        public int DefaultRowHeight
        {
            get
            {
                // A stored height of zero is reported as 255 twentieths of a point (12.75 pt).
                // This means setting 0 cannot be read back.
                if (_defRowHeight <= 0)
                {
                    return 255;
                }
                return _defRowHeight;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 65535)
                {
                    value = 65535;
                }
                _defRowHeight = (ushort)value;
            }
        }
        /// <summary>Gets or sets the width of unused columns. </summary>
        /// <remarks>The value must be set in char units.</remarks>
        public int DefaultColumnWidth
        {
            get
            {
                // The stored width is in 1/256-character units. For example, with the initial 2355
                // and TwipsPerChar 105, the result is round(2355 * 105 / 256) = 966.
                return (int)Math.Round(_defColWidth * Book.TwipsPerChar / CHAR_WIDTH, 0);
            }
            set
            {
                // This converts the incoming value to 1/256-character storage and then clamps it
                // to the ushort range. Book must be non-null here; a detached clone would throw.
                value = (int)Math.Round(value * (float)CHAR_WIDTH / Book.TwipsPerChar, 0);
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 65535)
                {
                    value = 65535;
                }
                _defColWidth = (ushort)value;
            }
        }
        internal const int CHAR_WIDTH = 256;

        /// <summary>
        /// Gets the <see cref="XLCell"/> at the specified 
        /// row and column intersection.
        /// </summary>
        /// <remarks>
        /// Getting a cell that has not been assigned
        /// any content will cause it to be created, but empty cells do 
        /// not get saved to the workbook file.
        /// </remarks>
        public XLCell this[int rowIndex, int colIndex]
        {
            get
            {
                // Growing the row, column and cell lists is done with the book's loading flag
                // raised, so that creating cells on read does not mark the workbook as changed.
                // The previous flag value is restored afterwards.
                bool loading = false;
                if (_book != null)
                {
                    loading = _book._loading;
                    _book._loading = true;// temporarily suspend 'dirty' flag
                }
                // Reading any index creates every missing row and column up to and including it.
                // For example, reading [5, 3] on an empty sheet creates 6 rows and 4 columns.
                while (_rows.Count <= rowIndex)
                {
                    _rows.Add();
                }
                while (_cols.Count <= colIndex)
                {
                    _cols.Add();
                }
                
                XLRow row = _rows[rowIndex];
                if (row._cells == null)
                {
                    row._cells = new List<XLCell>();
                }
                List<XLCell> cells = row._cells;

                // Intermediate slots are padded with null and only the requested cell is created.
                // Other code therefore has to tolerate null entries in row._cells.
                while (cells.Count <= colIndex)
                {
                    cells.Add(null);
                }
                if (cells[colIndex] == null)
                {
                    cells[colIndex] = new XLCell();
                }

                if (_book != null)
                {
                    _book._loading = loading;// restore
                }
                return cells[colIndex];
            }
        }

        public XLCell GetCell(int rowIndex, int colIndex)
        {
            // Unlike the indexer, this never creates anything. Out-of-range or empty positions
            // return null.
            if (rowIndex >= _rows.Count || colIndex >= _cols.Count)
            {
                return null;
            }

            XLRow row = _rows[rowIndex];
            if (row == null || row._cells == null || colIndex >= row._cells.Count)
            {
                return null;
            }

            return row._cells[colIndex];
        }
        public string GetFormattedText(int rowIndex, int colIndex)
        {
            // get cell and value
            var cell = GetCell(rowIndex, colIndex);
            if (cell == null)
            {
                return string.Empty;
            }
            var style = cell.Style;
            var value = cell.Value;
            var text = string.Empty;

            // convert dates to dateTime
            var fmt = style != null ? style.Format : null;
            if (!string.IsNullOrEmpty(fmt))
            {
                fmt = XLStyle.FormatXLToDotNet(fmt);
                if (style._isDateFormat)
                {
                    // Serial date numbers are converted to DateTime only when the style is a date
                    // format. The book's 1904 setting applies, and a detached sheet uses the 1900
                    // system.
                    if (value is float || value is double)
                    {
                        value = XLCell.FromExcelDate(Convert.ToDouble(value), Book != null ? Book._use1904DateSystem : false);
                    }
                }
            }

            // handle special cases
            if (
                value is byte || value is sbyte ||
                value is short || value is ushort ||
                value is int || value is uint ||
                value is long || value is ulong ||
                value is float || value is double ||
                value is decimal)
            {
                if (value is float)
                {
                    // A float goes through decimal before double, so its shortest decimal form is
                    // kept. For example, 0.1f prints as 0.1 instead of 0.100000001490116.
                    value = Convert.ToDecimal(value);
                }
                text = Convert.ToDouble(value).ToString(fmt);
            }
            else if (value is DateTime)
            {
                text = ((DateTime)value).ToString(fmt);
            }
            else if (value is bool)
            {
                text = ((bool)value) ? "TRUE" : "FALSE";
            }
            else if (value is Exception)
            {
                // Error values are shown by the message of their error object, not by the message
                // of the stored exception.
                text = XLCell.GetErrorValue(XLCell.GetErrorCode((Exception)value)).Message;
            }
            else if (value is string)
            {
                text = value.ToString();
            }

            // done
            return text;
        }
        #region ** print/view settings
        /// <summary>
        /// Gets or sets whether the data on the sheet is locked.
        /// </summary>
        public bool Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }
        /// <summary>
        /// Gets or sets whether the sheet is visible.
        /// </summary>
        public bool Visible
        {
            get { return _hidden == 0; }
            set { _hidden = value ? (byte)0 : (byte)1; }
        }
        /// <summary>
        /// Gets or sets whether gridlines are visible.
        /// </summary>
        public bool ShowGridLines
        {
            get { return !_hideGridLines; }
            set { _hideGridLines = !value; }
        }
        /// <summary>
        /// Gets or sets whether row and column headers are visible.
        /// </summary>
        public bool ShowHeaders
        {
            get { return !_hideHeaders; }
            set { _hideHeaders = !value; }
        }
        /// <summary>
        /// Gets or sets the scaling factor for the worksheet when printed.
        /// </summary>
        public int Scale
        {
            get { return _scale; }
            // The value is clamped to the range 10 to 400. For example, 0 becomes 10 and 1000
            // becomes 400.
            set { _scale = Math.Max(10, Math.Min(value, 400)); }
        }
        /// <summary>
        /// Gets or sets the color of the grid lines.
        /// </summary>
        public Color GridColor
        {
            get
            {
                // Index 0 means no explicit color and is read back as transparent white. The
                // setter stores 0 for any color that is not fully opaque.
                if (_gridColor != 0)
                {
                    return Book == null 
                        ? XLStyle.ColorFromIndex(_gridColor)
                        : Book.ColorFromIndex(_gridColor);
                }
                return Color.FromArgb(0, 255, 255, 255);
            }
            set
            {
                _gridColor = value.A != 255
                    ? (short)0
                    : Book != null
                        ? Book.IndexFromColor(value)
                        : XLStyle.IndexFromColor(value);
            }
        }
        /// <summary>
        /// Gets or sets the tab color of the worksheet (OOXML).
        /// </summary>
        public Color TabColor
        {
            get
            {
                if (_tabColor != Color.FromArgb(0, 0, 0, 0))
                {
                    return _tabColor;
                }
                return Color.FromArgb(0, 255, 255, 255);
            }
            set
            {
                _tabColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the print settings for this sheet.
        /// </summary>
        public XLPrintSettings PrintSettings
        {
            get
            {
                if (_printSettings == null)
                {
                    _printSettings = new XLPrintSettings();
                }
                return _printSettings;
            }
            set
            {
                _printSettings = value;
            }
        }
        /// <summary>
        /// Gets whether the sheet has any outlined rows or columns.
        /// </summary>
        [Obsolete]
        public bool TotalsBelowData
        {
            get
            {
                // Despite its name, this reports whether any outline exists; it says nothing about
                // the position of totals.
                return RowMaxLevel > 0 || ColumnMaxLevel > 0;
            }
        }
        /// <summary>
        /// Gets or sets whether row totals for outlined rows should appear below outlined rows or above them.
        /// </summary>
        public bool OutlinesBelow
        {
            get
            {
                return PrintSettings.OutlinesBelow;
            }
            set
            {
                PrintSettings.OutlinesBelow = value;
            }
        }
        /// <summary>
        /// Gets or sets whether column totals for outlined columns should appear to the right of the outlined columns or to the left of the outlined columns.
        /// </summary>
        public bool OutlinesRight
        {
            get
            {
                return PrintSettings.OutlinesRight;
            }
            set
            {
                PrintSettings.OutlinesRight = value;
            }
        }
        /// <summary>
        /// Gets the maximum outline level for columns and rows.
        /// </summary>
        public int MaxOutlineLevel
        {
            get
            {
                return Math.Max(RowMaxLevel, ColumnMaxLevel);
            }
        }
        /// <summary>
        /// Gets the maximom outline level for rows.
        /// </summary>
        public int RowMaxLevel
        {
            get
            {
                int maxLevel = 0;
                for (int r = 0; r < _rows.Count; r++)
                {
                    maxLevel = Math.Max(maxLevel, _rows[r].OutlineLevel);
                }
                return maxLevel;
            }
        }
        /// <summary>
        /// Gets the maximum outline level for columns.
        /// </summary>
        public int ColumnMaxLevel
        {
            get
            {
                int maxLevel = 0;
                for (int c = 0; c < _cols.Count; c++)
                {
                    maxLevel = Math.Max(maxLevel, _cols[c].OutlineLevel);
                }
                return maxLevel;
            }
        }
        #endregion
        #endregion

        #region ** public methods
        /// <summary>
        /// Copies a formula from one cell to another.
        /// </summary>
        /// <param name="rowFrom">Index of source row.</param>
        /// <param name="colFrom">Index of source column.</param>
        /// <param name="rowTo">Index of destination row.</param>
        /// <param name="colTo">Index of destination column.</param>
        public void CopyFormula(int rowFrom, int colFrom, int rowTo, int colTo)
        {
            // Copying a cell onto itself does nothing.
            if (rowFrom == rowTo && colFrom == colTo) return;

            var cell = GetCell(rowFrom, colFrom);
            if (cell == null || cell._formula == null)
            {
                return;
            }

            // Book is dereferenced here, so calling this on a detached sheet throws.
            int sheetIndex = Book.Sheets.IndexOf(this);
            int deltaRow = rowTo - rowFrom;
            int deltaCol = colTo - colFrom;

            // The formula is cloned so that shifting its tokens does not alter the source cell's
            // formula.
            BiffFormula formula = cell._formula.Clone(Book);
            if (!formula.HasTokens)
            {
                // If the formula has no tokens, assigning its text makes the formula parse it, so
                // references can be shifted below.
                formula.Text = cell._formula.Text;
            }

            foreach (Token t in formula.Tokens)
            {
                if (t is Reference3DToken)
                {
                    // An area token carries both a first and a last corner. The last corner is
                    // shifted here, and the first corner is shifted by the shared code that
                    // follows.
                    if (t is Area3DToken)
                    {
                        if (((Area3DToken)t).ColumnLastRef == XLReferenceType.Relative)
                        {
                            ((Area3DToken)t).ColumnLast += deltaCol;
                        }
                        if (((Area3DToken)t).RowLastRef == XLReferenceType.Relative)
                        {
                            ((Area3DToken)t).RowLast += deltaRow;
                        }
                    }
                    // Only relative parts move. For example, copying from B2 to D5 turns A1 into
                    // C4, while $A$1 stays unchanged.
                    if (((Reference3DToken)t).ColumnRef == XLReferenceType.Relative)
                    {
                        ((Reference3DToken)t).Column += deltaCol;
                    }
                    if (((Reference3DToken)t).RowRef == XLReferenceType.Relative)
                    {
                        ((Reference3DToken)t).Row += deltaRow;
                    }
                }
                else if (t is ReferenceToken)
                {
                    if (t is AreaToken)
                    {
                        if (((AreaToken)t).ColumnLastRef == XLReferenceType.Relative)
                        {
                            ((AreaToken)t).ColumnLast += deltaCol;
                        }
                        if (((AreaToken)t).RowLastRef == XLReferenceType.Relative)
                        {
                            ((AreaToken)t).RowLast += deltaRow;
                        }
                    }
                    if (((ReferenceToken)t).ColumnRef == XLReferenceType.Relative)
                    {
                        ((ReferenceToken)t).Column += deltaCol;
                    }
                    if (((ReferenceToken)t).RowRef == XLReferenceType.Relative)
                    {
                        ((ReferenceToken)t).Row += deltaRow;
                    }
                }
            }
            this[rowTo, colTo].Formula = formula.Text;
        }

        /// <summary>
        /// Loads the contents for this sheet (and its parent book) from an Excel file. 
        /// </summary>
        /// <param name="fileName">Excel file to load.</param>
        public void Load(string fileName, bool last)
        {
            // Loading a single sheet only works during a book load; Book._loading must already be
            // set.
            if (Book == null || !Book._loading)
            {
                const string msg = "The workbook must be loaded prior to loading the workseets using the C1XLBook.Load() method.";
                throw new FormatException(C1XLBook.GetString(msg));
            }

            OpenXmlReader r = new OpenXmlReader(Book);
            r.LoadSheet(fileName, Book.Sheets.IndexOf(this));

            // Only the call for the last sheet finishes the book load, so callers must pass true
            // exactly once, on their final sheet.
            if (last)
            {
                Book.FinishLoad();
            }
        }

        /// <summary>
        /// Loads the contents for this sheet (and its parent book) from an Excel file. 
        /// </summary>
        /// <param name="stream">Stream to load from.</param>
        public void Load(Stream stream, bool last)
        {
            if (Book == null || !Book._loading)
            {
                const string msg = "The workbook must be loaded prior to loading the workseets using the C1XLBook.Load() method.";
                throw new FormatException(C1XLBook.GetString(msg));
            }

            OpenXmlReader r = new OpenXmlReader(Book);
            r.LoadSheet(stream, Book.Sheets.IndexOf(this));

            if (last)
            {
                Book.FinishLoad();
            }
        }

        /// <summary>
        /// Loads the contents for this sheet from a CSV file. 
        /// </summary>
        /// <param name="fileName"> CSV file to load.</param>
        public void LoadCsv(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                LoadCsv(fs);
            }
        }
        /// <summary>
        /// Loads the contents for this sheet from a stream. 
        /// </summary>
        /// <param name="stream">Stream to load from.</param>
        public void LoadCsv(Stream stream)
        {
            using (StreamReader rdr = new StreamReader(stream))
            {
                int lineNo = 0;
                // The culture's list separator is used only if the first line has no , or ; to detect a
                // separator from.
                string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                while (rdr.Peek() >= 0)
                {
                    int c = 0;
                    bool quoted = false;
                    string line = rdr.ReadLine();
                    StringBuilder value = new StringBuilder();

                    //Find the separator of the CSV file
                    if (lineNo == 0 && line.Length > 0)
                    {
                        int max = 0;
                        bool quote_open = false;
                        Dictionary<char, int> counts = new Dictionary<char, int>();

                        foreach (char ch in line)
                        {
                            if (ch == '"')
                                quote_open = !quote_open;
                            if (!quote_open)
                            {
                                // only , and ; count: '.', '-', '/' and ':' also stand inside
                                // numbers, dates and times
                                if (ch == ',' || ch == ';')
                                {
                                    if (!counts.ContainsKey(ch))
                                        counts.Add(ch, 1);
                                    else
                                        counts[ch]++;
                                }
                            }
                        }
                        // When counts are tied, the key found first during the loop wins.
                        foreach (char ch in counts.Keys)
                        {
                            if (counts[ch] > max)
                            {
                                separator = ch.ToString();
                                max = counts[ch];
                            }
                        }
                    }

                    for (int i = 0; i < line.Length; i++)
                    {
                        char ch = line[i];
                        // A quote at the start of a field opens quoting and is not stored; one
                        // inside an unquoted field is kept as text.
                        if (ch == '"' && !quoted && value.Length == 0)
                        {
                            quoted = true;
                        }
                        else
                        {
                            if (ch == '"')
                            {
                                if (quoted)
                                {
                                    // Inside quotes, a quote and the character after it are
                                    // handled together. If the following character is the
                                    // separator, quoting closes and that separator ends the field.
                                    // Any other following character, including a second quote, is
                                    // kept as literal text.
                                    if (i + 1 < line.Length)
                                    {
                                        ch = line[i + 1];
                                        if (ch == separator[0])
                                        {
                                            quoted = false;
                                        }
                                        i++;
                                    }
                                    else
                                    {
                                        // A quote at the very end of the line closes quoting and
                                        // stops the scan.
                                        quoted = false;
                                        break;
                                    }
                                }
                            }
                            if (ch == separator[0] && !quoted)
                            {
                                // Empty fields leave their cell untouched, but the column counter
                                // still advances so later fields keep their position.
                                if (value.Length > 0)
                                {
                                    SetCsvValue(lineNo, c, value.ToString());
                                    value.Remove(0, value.Length);
                                }
                                c++;
                            }
                            else
                            {
                                value.Append(ch);
                            }
                        }
                    }
                    // The last field on a line has no trailing separator, so it is flushed here.
                    if (value.Length > 0)
                    {
                        SetCsvValue(lineNo, c, value.ToString());
                    }
                    lineNo++;
                }
            }
        }
        private void SetCsvValue(int r, int c, string text)
        {
            // Empty text never creates a cell.
            if (string.IsNullOrEmpty(text))
                return;

            this[r, c].Value = text;
        }

        /// <summary>
        /// Saves the contents of this sheet to a CSV file.
        /// </summary>
        /// <param name="fileName"> where we want to save the CSV file.</param>
        public void SaveCsv(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                SaveCsv(fs);
            }
        }
        /// <summary>
        /// Saves the contents for this sheet to a stream. 
        /// </summary>
        /// <param name="stream">Stream where we want to save the CSV file.</param>
        public void SaveCsv(Stream stream)
        {
            // Output always uses the culture's list separator, even when a file was loaded with a
            // separator detected from its contents.
            string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            using (StreamWriter writer = new StreamWriter(stream))
            {
                for (int r = 0; r < Rows.Count; r++)
                {
                    // Rows are separated by line breaks, and no line break is written after the
                    // last row.
                    if (r > 0)
                    {
                        writer.WriteLine();
                    }
                    for (int c = 0; c < Columns.Count; c++)
                    {
                        if (c > 0)
                        {
                            writer.Write(separator);
                        }
                        string text = GetFormattedText(r, c);
                        // Fields that contain the separator or a quote are wrapped in quotes with
                        // inner quotes doubled. For example, a"b becomes "a""b".
                        if ((text.Contains(separator)) || (text.Contains("\"")))
                        {
                            writer.Write('"');
                            writer.Write(text.Replace("\"", "\"\""));
                            writer.Write('"');
                        }
                        else
                        {
                            writer.Write(text);
                        }
                    }
                }
            }
        }
        #endregion

        #region ** implementation
        internal static string NewSheetName(C1XLBook book)
        {
            // Numbering starts at the sheet count plus one and skips names already taken. For
            // example, with Sheet1 and Sheet3 present, the result is Sheet4.
            int n = book.Sheets.Count;
            while (true)
            {
                string name = string.Format("Sheet{0}", n + 1);
                if (!book.Sheets.Contains(name))
                {
                    return name;
                }
                n++;
            }
        }
        internal bool IsWorkSheet
        {
            get { return _sheetType == 0; }
        }

        /// <summary>
        /// This returns the total height of the rows above the given row, using the default height
        /// for rows that do not exist or have a height of -1.
        /// </summary>
        internal int GetRowHeight(int row)
        {
            int h = 0;
            for (int r = 0; r < row; r++)
            {
                int rowHeight = r < _rows.Count ? _rows[r].Height : -1;
                if (rowHeight == -1)
                {
                    rowHeight = DefaultRowHeight;
                }
                h += rowHeight;
            }
            return h;
        }
        /// <summary>
        /// This returns the total width of the columns before the given column, using the default
        /// width for missing columns and for a width of -1.
        /// </summary>
        internal int GetColumnWidth(int col)
        {
            int w = 0;
            for (int c = 0; c < col; c++)
            {
                int colWidth = c < _cols.Count ? _cols[c].Width : -1;
                if (colWidth == -1)
                {
                    colWidth = DefaultColumnWidth;
                }
                w += colWidth;
            }
            return w;
        }

        internal int GetRowForHeight(int height)
        {
            return GetRowForHeight(0, height);
        }
        internal int GetRowForHeight(int row, int height)
        {
            int deltaY;
            return GetRowForHeight(row, height, out deltaY);
        }
        /// <summary>
        /// Heights are accumulated from the starting row until the target height is reached. delta
        /// is the offset into the returned row. An exact boundary returns the next row with a delta
        /// of 0, and the walk stops at the last allowed row.
        /// </summary>
        internal int GetRowForHeight(int row, int height, out int delta)
        {
            int h = 0;
            int maxRow = _book != null ? _book.MaxRows - 1 : 0x7fff; // use book if available
            for (int r = row; true; r++)
            {
                int rowHeight = r < _rows.Count ? _rows[r].Height : -1;
                if (rowHeight == -1)
                {
                    rowHeight = DefaultRowHeight;
                }
                h += rowHeight;
                if (r == maxRow)
                {
                    delta = 0;
                    return r;
                }
                if (h >= height)
                {
                    if (h == height)
                    {
                        delta = 0;
                        return r + 1;
                    }
                    // For example, with rows 255 high and a height of 300, row 1 is returned with
                    // a delta of 300 - 255 = 45.
                    delta = height - (h - rowHeight);
                    return r;
                }
            }
        }
        internal int GetColumnForWidth(int width)
        {
            return GetColumnForWidth(0, width);
        }
        internal int GetColumnForWidth(int col, int width)
        {
            int deltaX;
            return GetColumnForWidth(col, width, out deltaX);
        }
        /// <summary>
        /// This works the same way as GetRowForHeight, but for widths; the walk stops at the last
        /// allowed column.
        /// </summary>
        internal int GetColumnForWidth(int col, int width, out int delta)
        {
            int w = 0;
            int maxCol = _book != null ? _book.MaxColumns - 1 : 0x7fff; // use book if available
            for (int c = col; true; c++)
            {
                int colWidth = c < _cols.Count ? _cols[c].Width : -1;
                if (colWidth == -1)
                {
                    colWidth = DefaultColumnWidth;
                }
                w += colWidth;
                if (c == maxCol)
                {
                    delta = 0;
                    return c;
                }
                if (w >= width)
                {
                    if (w == width)
                    {
                        delta = 0;
                        return c + 1;
                    }
                    delta = width - (w - colWidth);
                    return c;
                }
            }
        }

        internal ushort GetFromDeltaX(int col, int dx)
        {
            int w = -1;
            if (col < Columns.Count)
            {
                w = Columns[col].Width;
            }
            if (w == -1)
            {
                w = DefaultColumnWidth;
            }
            // The offset is scaled against a 1024-unit column span, and 0.5 is added before
            // rounding.
            return (ushort)(Math.Round((float)dx * w / 0x400 + 0.5f));
        }
        internal ushort GetFromDeltaY(int row, int dy)
        {
            int h = -1;
            if (row < Rows.Count)
            {
                h = Rows[row].Height;
            }
            if (h == -1)
            {
                h = DefaultRowHeight;
            }
            // The offset is scaled against a 256-unit row span, and 0.5 is added before rounding.
            return (ushort)Math.Round((float)dy * h / 0x100 + 0.5f);
        }
        internal ushort GetToDeltaX(int col, int dx)
        {
            int w = -1;
            if (col < Columns.Count)
            {
                w = Columns[col].Width;
            }
            if (w == -1)
            {
                w = DefaultColumnWidth;
            }
            // This reverses GetFromDeltaX by subtracting the 0.5 before scaling back.
            return (ushort)Math.Round((dx - 0.5f) * 0x400 / w);
        }
        internal ushort GetToDeltaY(int row, int dy)
        {
            int h = -1;
            if (row < Rows.Count)
            {
                h = Rows[row].Height;
            }
            if (h == -1)
            {
                h = DefaultRowHeight;
            }
            // This reverses GetFromDeltaY by subtracting the 0.5 before scaling back.
            return (ushort)Math.Round((dy - .5f) * 0x100 / h);
        }

        /// <summary>
        /// This is the binary GCD of the absolute values. If either value is zero, the other is
        /// returned, so (0, 0) gives 0.
        /// </summary>
        internal static int CalculateGcd(int a, int b)
        {
            int r = 0;
            int k = 0;
            int g = 0;
            int n = 0;

            a = Math.Abs(a);
            b = Math.Abs(b);
            if (a == 0 | b == 0)
            {
                r = a + b;
                return r;
            }
            k = 1;
            g = 1;
            n = 0;
            // The powers of two are removed from each value, and the smaller power is kept as the
            // shared factor n. For example, for 12 and 18, k = 4, g = 2 and n = 2.
            while (2 * (a / 2) == a)
            {
                a /= 2;
                k *= 2;
            }
            while (2 * (b / 2) == b)
            {
                b /= 2;
                g *= 2;
            }
            n = g;
            if (n > k)
            {
                n = k;
            }
            // Both values are now odd. The smaller one is subtracted from the larger, keeping a
            // the larger, and then the even difference is halved until it is odd. For 3 and 9 this
            // gives 3, so the result is 3 * 2 = 6.
            while (a != b)
            {
                if (a > b)
                {
                    a -= b;
                }
                else
                {
                    b -= a;
                    r = b; b = a; a = r;
                }
                do
                {
                    a /= 2;
                }
                while (2 * (a / 2) == a);
            }
            r = a * n;
            return r;
        }

        internal PaneIndexEnum PaneIndex
        {
            get
            {
                int fr = Rows.Frozen;
                int fc = Columns.Frozen;
                if (fr > 0)
                {
                    if (fc > 0)
                    {
                        return PaneIndexEnum.TwoSplit;
                    }
                    return PaneIndexEnum.HorizSplit;
                }
                if (fc > 0)
                {
                    return PaneIndexEnum.VertSplit;
                }
                return PaneIndexEnum.NoSplit;
            }
        }

        internal PaneEnum GetPane(int row, int col)
        {
            int fr = TopRow;
            int fc = LeftColumn;

            // Boundaries come from TopRow and LeftColumn, not the raw frozen counts, so a frozen
            // area whose rows or columns are all hidden moves the split by one.
            if (fr > 0)
            {
                if (fc > 0)
                {
                    if (row < fr)
                    {
                        return col < fc ? PaneEnum.TopLeft : PaneEnum.TopRight;
                    }
                    return col < fc ? PaneEnum.BottomLeft : PaneEnum.BottomRight;
                }
                return row < fr ? PaneEnum.TopLeft : PaneEnum.BottomLeft;
            }
            if (fc > 0)
            {
                return col < fc ? PaneEnum.TopLeft : PaneEnum.TopRight;
            }
            return PaneEnum.TopLeft;
        }
        internal PaneEnum GetPane(XLCellRange cr)
        {
            return GetPane(cr.RowFrom, cr.ColumnFrom);
        }

        // gets the first visible frozen row
        internal int TopRow
        {
            get
            {
                int hidden = 0;
                int fr = Rows.Frozen;
                for (int r = 0; r < Rows.Frozen; r++)
                {
                    if (_rows[r] != null && !_rows[r].Visible)
                    {
                        hidden++;
                    }
                }
                // When every frozen row is hidden, the boundary moves down one row, so the first
                // visible row still lands in the top pane.
                if (fr > 0 && hidden == fr)
                {
                    fr++;
                }
                return fr;
            }
        }
        // gets the first visible frozen column
        internal int LeftColumn
        {
            get
            {
                int hidden = 0;
                int fc = Columns.Frozen;
                for (int c = 0; c < Columns.Frozen; c++)
                {
                    if (_cols[c] != null && !_cols[c].Visible)
                    {
                        hidden++;
                    }
                }
                // When every frozen column is hidden, the boundary moves right one column.
                if (fc > 0 && hidden == fc)
                {
                    fc++;
                }
                return fc;
            }
        }
        #endregion

        #region ** private class data
        private static char[] _badSheetNameChars = new char[] { ':', '*', '?', '\\', '/', '[', ']' };
        internal static WindowSheetFlags _defaultSheetFlags = 
            WindowSheetFlags.ShowGridLines |
            WindowSheetFlags.ShowHeaders |
            WindowSheetFlags.ShowZeros |
            WindowSheetFlags.AutoGridColor |
            WindowSheetFlags.ShowOutline;
        internal enum PaneEnum : byte
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }
        internal enum PaneIndexEnum : byte
        {
            TwoSplit,
            VertSplit,
            HorizSplit,
            NoSplit
        }
        [Flags]
        internal enum WindowSheetFlags : short
        {
            ShowFormulas = 0x0001,
            ShowGridLines = 0x0002,
            ShowHeaders = 0x0004,
            FreezePanes = 0x0008,
            ShowZeros = 0x0010,
            AutoGridColor = 0x0020,
            RightToLeft = 0x0040,
            ShowOutline = 0x0080,
            RemoveSplits = 0x0100,
            Selected = 0x0200,
            Displayed = 0x0400,
            ShowPageBreaks = 0x0800,
        }

        #endregion
    }
}
