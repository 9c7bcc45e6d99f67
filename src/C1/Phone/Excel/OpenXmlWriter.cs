/*
 * Builds an .xlsx package from a C1XLBook. Save first turns every sheet into worksheet XML through
 * WriteSheet and WriteCell. As they run, StyleIndex fills the number-format, fill and cell-format
 * lists, and WriteCell fills the shared string table. Only after that are styles.xml and
 * sharedStrings.xml built from those lists, so the sheets must be written first. All parts then go
 * into a ZipPackage, together with the content-type and relationship parts that link the workbook
 * to its sheets, styles and strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using C1.Phone.Zip;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Writes a book as an .xlsx package (SpreadsheetML).
    /// </summary>
    internal class OpenXmlWriter
    {
        /// <summary>
        /// Reuses the reader's namespaces so that written parts use the same element names the
        /// reader looks for.
        /// </summary>
        private static readonly XNamespace NS = OpenXmlReader.NS, NSR = OpenXmlReader.NSR, NSP = OpenXmlReader.NSP;
        /// <summary>
        /// Prefix for relationship types; Relationships appends short names such as "worksheet" or
        /// "styles" to it.
        /// </summary>
        private const string REL = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        private const string CT = "application/vnd.openxmlformats-officedocument.spreadsheetml.";
        /// <summary>
        /// Numbers and indexes are formatted with the invariant culture so decimals always use '.'
        /// whatever the current culture is.
        /// </summary>
        private static readonly CultureInfo INV = CultureInfo.InvariantCulture;

        private C1XLBook _book;
        private SharedStringTable _sst;
        /// <summary>
        /// Custom number-format codes in order of first use; the code at position i is written with
        /// numFmtId 164 + i.
        /// </summary>
        private List<string> _formats = new List<string>();
        /// <summary>
        /// Distinct background colors; the color at position i becomes fillId 2 + i, because fills
        /// 0 and 1 are the two fixed fills written by Styles.
        /// </summary>
        private List<Color> _fills = new List<Color>();
        /// <summary>
        /// Distinct "numFmtId,fillId" keys; the key at position i is cellXfs index i + 1, since
        /// index 0 is the default format.
        /// </summary>
        private List<string> _xfs = new List<string>();

        internal OpenXmlWriter(C1XLBook book)
        {
            _book = book;
            // This string table is filled by WriteCell while the sheets are written, and is read
            // afterwards for sharedStrings.xml.
            _sst = new SharedStringTable(book);
        }

        internal void Save(Stream stream)
        {
            // the sheets go first: they fill the string and style tables
            int count = _book.Sheets.Count, active = Math.Max(0, _book.Sheets.ToList().FindIndex(s => s.Visible));
            // active is the first visible sheet, or 0 when none is visible (FindIndex gives -1 and
            // Math.Max raises it to 0). ToList runs WriteSheet now, so the style lists and string
            // table are complete before Styles and the sst part are built.
            List<XElement> sheets = _book.Sheets.Select((s, i) => WriteSheet(s, i == active)).ToList();
            // Default entries cover the .rels and .xml extensions; each part gets its own
            // Override, with sheets numbered from 1 to match their file names.
            XElement types = new XElement(XName.Get("Types", "http://schemas.openxmlformats.org/package/2006/content-types"));
            XNamespace tns = types.Name.Namespace;
            types.Add(new XElement(tns + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                new XElement(tns + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                new XElement(tns + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", CT + "sheet.main+xml")),
                new XElement(tns + "Override", new XAttribute("PartName", "/xl/styles.xml"), new XAttribute("ContentType", CT + "styles+xml")),
                new XElement(tns + "Override", new XAttribute("PartName", "/xl/sharedStrings.xml"), new XAttribute("ContentType", CT + "sharedStrings+xml")),
                sheets.Select((s, i) => new XElement(tns + "Override", new XAttribute("PartName", "/xl/worksheets/sheet" + (i + 1) + ".xml"), new XAttribute("ContentType", CT + "worksheet+xml"))));

            // Workbook part: date1904 is written only for the 1904 date system, and activeTab is
            // the same index whose sheet was marked selected. A sheet's _hidden of 0 writes no
            // state, 1 writes "hidden" and any other value writes "veryHidden". The r:id rId(i+1)
            // must match the order of the rels list below.
            XElement book = new XElement(NS + "workbook", new XAttribute(XNamespace.Xmlns + "r", NSR.NamespaceName),
                _book._use1904DateSystem ? new XElement(NS + "workbookPr", new XAttribute("date1904", "1")) : null,
                new XElement(NS + "bookViews", new XElement(NS + "workbookView", new XAttribute("activeTab", active))),
                new XElement(NS + "sheets", _book.Sheets.Select((s, i) => new XElement(NS + "sheet", new XAttribute("name", s.Name), new XAttribute("sheetId", i + 1),
                    s._hidden == 0 ? null : new XAttribute("state", s._hidden == 1 ? "hidden" : "veryHidden"), new XAttribute(NSR + "id", "rId" + (i + 1))))),
                new XElement(NS + "calcPr", new XAttribute("calcId", 0), new XAttribute("fullCalcOnLoad", 1)));

            // The order of this list sets the relationship ids: sheets get rId1..rIdN, then styles
            // gets rId(N+1) and sharedStrings gets rId(N+2). For example, with 3 sheets, styles is
            // rId4.
            List<string[]> rels = sheets.Select((s, i) => new[] { "worksheet", "worksheets/sheet" + (i + 1) + ".xml" }).ToList();
            rels.Add(new[] { "styles", "styles.xml" });
            rels.Add(new[] { "sharedStrings", "sharedStrings.xml" });

            using (ZipPackage zip = ZipPackage.Create(stream))
            {
                zip.Write("[Content_Types].xml", types);
                zip.Write("_rels/.rels", Relationships(new List<string[]> { new[] { "officeDocument", "xl/workbook.xml" } }));
                zip.Write("xl/workbook.xml", book);
                zip.Write("xl/_rels/workbook.xml.rels", Relationships(rels));
                zip.Write("xl/styles.xml", Styles());
                // Total goes to count and Count goes to uniqueCount; entries are written in table
                // index order, so the index stored in a cell's v points at the right si.
                zip.Write("xl/sharedStrings.xml", new XElement(NS + "sst", new XAttribute("count", _sst.Total), new XAttribute("uniqueCount", _sst.Count),
                    Enumerable.Range(0, _sst.Count).Select(i => new XElement(NS + "si", Text(_sst[i])))));
                // Sheet parts are numbered from 1, so sheet i goes to sheet(i+1).xml, the same
                // name used in the content types and relationships.
                for (int i = 0; i < count; i++)
                {
                    zip.Write("xl/worksheets/sheet" + (i + 1) + ".xml", sheets[i]);
                }
            }
        }

        #region ** parts
        /// <summary>
        /// Each relationship's Id comes from its list position (rId1, rId2, ...), and its Type is
        /// the REL prefix plus the short name in r[0].
        /// </summary>
        private static XElement Relationships(List<string[]> rels)
        {
            return new XElement(NSP + "Relationships", rels.Select((r, i) => new XElement(NSP + "Relationship",
                new XAttribute("Id", "rId" + (i + 1)), new XAttribute("Type", REL + r[0]), new XAttribute("Target", r[1]))));
        }
        private static XElement Text(string s)
        {
            // xml:space="preserve" is added only when trimming would change the text, so " a" gets
            // it but "a b" does not.
            return new XElement(NS + "t", s.Trim() != s ? new XAttribute(XNamespace.Xml + "space", "preserve") : null, s);
        }
        /// <summary>
        /// Only valid after every sheet has been written, because the format, fill and xf lists
        /// grow while cells are processed. One font, one border and one cell style are written, and
        /// every xf refers to font 0 and border 0.
        /// </summary>
        private XElement Styles()
        {
            return new XElement(NS + "styleSheet",
                _formats.Count == 0 ? null : new XElement(NS + "numFmts", new XAttribute("count", _formats.Count),
                    _formats.Select((f, i) => new XElement(NS + "numFmt", new XAttribute("numFmtId", 164 + i), new XAttribute("formatCode", f)))),
                new XElement(NS + "fonts", new XAttribute("count", 1), new XElement(NS + "font",
                    new XElement(NS + "sz", new XAttribute("val", 11)), new XElement(NS + "name", new XAttribute("val", "Calibri")))),
                new XElement(NS + "fills", new XAttribute("count", _fills.Count + 2),
                    new XElement(NS + "fill", new XElement(NS + "patternFill", new XAttribute("patternType", "none"))),
                    new XElement(NS + "fill", new XElement(NS + "patternFill", new XAttribute("patternType", "gray125"))),
                    _fills.Select(c => new XElement(NS + "fill", new XElement(NS + "patternFill", new XAttribute("patternType", "solid"),
                        new XElement(NS + "fgColor", new XAttribute("rgb", Rgb(c))), new XElement(NS + "bgColor", new XAttribute("indexed", 64)))))),
                new XElement(NS + "borders", new XAttribute("count", 1), new XElement(NS + "border",
                    new XElement(NS + "left"), new XElement(NS + "right"), new XElement(NS + "top"), new XElement(NS + "bottom"), new XElement(NS + "diagonal"))),
                new XElement(NS + "cellStyleXfs", new XAttribute("count", 1), Xf("0,0", false)),
                new XElement(NS + "cellXfs", new XAttribute("count", _xfs.Count + 1), Xf("0,0", true), _xfs.Select(x => Xf(x, true))),
                new XElement(NS + "cellStyles", new XAttribute("count", 1), new XElement(NS + "cellStyle",
                    new XAttribute("name", "Normal"), new XAttribute("xfId", 0), new XAttribute("builtinId", 0))));
        }
        /// <summary>
        /// key is the "numFmtId,fillId" pair built by StyleIndex. The apply flags are set only for
        /// non-zero parts. cell is false for the single cellStyleXfs entry, which takes no xfId.
        /// </summary>
        private static XElement Xf(string key, bool cell)
        {
            string[] k = key.Split(',');
            return new XElement(NS + "xf", new XAttribute("numFmtId", k[0]), new XAttribute("fontId", 0), new XAttribute("fillId", k[1]), new XAttribute("borderId", 0),
                cell ? new XAttribute("xfId", 0) : null, k[0] != "0" ? new XAttribute("applyNumberFormat", 1) : null, k[1] != "0" ? new XAttribute("applyFill", 1) : null);
        }
        private static string Rgb(Color c)
        {
            // Alpha is always written as FF, so the color's own transparency is not kept; for
            // example, R=255, G=128, B=0 gives "FFFF8000".
            return string.Format("FF{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
        // the cellXfs index for a style (a date value without a date format gets one)
        private int StyleIndex(XLStyle style, object value)
        {
            // Gives the cellXfs index for a style and value, adding any new format, fill or xf key
            // to the writer's lists. The lists only ever grow, and their positions are what the
            // ids in styles.xml are based on.
            string fmt = style == null ? null : style.Format;
            if (value is DateTime && (style == null || !style._isDateFormat))
            {
                // A date with no time of day gets built-in entry 14; a date with a time gets entry
                // 22.
                fmt = XLStyle._builtInFormats[((DateTime)value).TimeOfDay.Ticks == 0 ? 14 : 22];
            }
            int numFmt = 0, fill = 0;
            if (!string.IsNullOrEmpty(fmt) && fmt != "General")
            {
                // A built-in format's position in _builtInFormats is used directly as its
                // numFmtId. Any other format becomes custom, so the first distinct custom code
                // gets 164 and the next gets 165.
                numFmt = Array.IndexOf(XLStyle._builtInFormats, fmt);
                if (numFmt < 0)
                {
                    if (!_formats.Contains(fmt)) _formats.Add(fmt);
                    numFmt = 164 + _formats.IndexOf(fmt);
                }
            }
            // A fully transparent background (A == 0) means no fill.
            if (style != null && style.BackColor.A != 0)
            {
                if (!_fills.Contains(style.BackColor)) _fills.Add(style.BackColor);
                fill = 2 + _fills.IndexOf(style.BackColor);
            }
            // With no format and no fill, the default xf 0 is used and no key is added.
            if (numFmt == 0 && fill == 0)
            {
                return 0;
            }
            // For example, numFmt 164 with fill 2 gives the key "164,2"; if it is the first such
            // key, it maps to index 1.
            string key = numFmt + "," + fill;
            if (!_xfs.Contains(key)) _xfs.Add(key);
            return 1 + _xfs.IndexOf(key);
        }
        #endregion

        #region ** sheet part
        /// <summary>
        /// Adds the children in the order the worksheet schema requires: sheetPr, sheetViews,
        /// sheetFormatPr, cols, sheetData, sheetProtection, mergeCells.
        /// </summary>
        private XElement WriteSheet(XLSheet sheet, bool selected)
        {
            XElement ws = new XElement(NS + "worksheet", new XAttribute(XNamespace.Xmlns + "r", NSR.NamespaceName));
            XLPrintSettings ps = sheet._printSettings;
            // outlinePr is needed only when the summary rows are not below or the summary columns
            // are not to the right.
            bool outline = ps != null && (!ps.OutlinesBelow || !ps.OutlinesRight);
            if (sheet._tabColor.A != 0 || outline)
            {
                ws.Add(new XElement(NS + "sheetPr",
                    sheet._tabColor.A != 0 ? new XElement(NS + "tabColor", new XAttribute("rgb", Rgb(sheet._tabColor))) : null,
                    outline ? new XElement(NS + "outlinePr", new XAttribute("summaryBelow", ps.OutlinesBelow ? 1 : 0), new XAttribute("summaryRight", ps.OutlinesRight ? 1 : 0)) : null));
            }

            // A grid color of 0 or 64 counts as the default; any other value is written as colorId
            // together with defaultGridColor="0".
            XElement view = new XElement(NS + "sheetView",
                sheet.ShowGridLines ? null : new XAttribute("showGridLines", 0),
                sheet.ShowHeaders ? null : new XAttribute("showRowColHeaders", 0),
                selected ? new XAttribute("tabSelected", 1) : null,
                sheet.Scale == 100 ? null : new XAttribute("zoomScale", sheet.Scale),
                sheet._gridColor == 0 || sheet._gridColor == 64 ? null : new XAttribute[] { new XAttribute("defaultGridColor", 0), new XAttribute("colorId", sheet._gridColor) },
                new XAttribute("workbookViewId", 0));
            // Stays "topLeft" when the sheet is not split; in that case the selection below is
            // written without a pane attribute.
            string pane = "topLeft";
            if (sheet.PaneIndex != XLSheet.PaneIndexEnum.NoSplit)
            {
                // With no selection, frozen rows and columns give bottomRight, frozen rows only
                // give bottomLeft, and anything else gives topRight.
                int fr = sheet.Rows.Frozen, fc = sheet.Columns.Frozen;
                // the active pane is the one holding the selection
                XLSheet.PaneEnum active = sheet.SelectedCells.Count > 0 ? sheet.GetPane(sheet.SelectedCells[0])
                    : fr > 0 ? (fc > 0 ? XLSheet.PaneEnum.BottomRight : XLSheet.PaneEnum.BottomLeft) : XLSheet.PaneEnum.TopRight;
                pane = active.ToString();
                // Turns the enum name into the XML spelling, so BottomRight becomes "bottomRight".
                pane = char.ToLowerInvariant(pane[0]) + pane.Substring(1);
                // topLeftCell is the first unfrozen cell; for example, 2 frozen rows and 1 frozen
                // column give "B3".
                view.Add(new XElement(NS + "pane", fc > 0 ? new XAttribute("xSplit", fc) : null, fr > 0 ? new XAttribute("ySplit", fr) : null,
                    new XAttribute("topLeftCell", XLCellRange.CellName(fr, fc)), new XAttribute("activePane", pane), new XAttribute("state", "frozen")));
            }
            if (sheet.SelectedCells.Count > 0)
            {
                XLCellRange first = sheet.SelectedCells[0];
                // The active cell is the top-left corner of the first selected range, and sqref
                // lists every range separated by spaces.
                view.Add(new XElement(NS + "selection", pane == "topLeft" ? null : new XAttribute("pane", pane),
                    new XAttribute("activeCell", XLCellRange.CellName(first.RowFrom, first.ColumnFrom)), new XAttribute("sqref", sheet.SelectedCells.ToSqref())));
            }
            ws.Add(new XElement(NS + "sheetViews", view));

            // The default column width is converted to characters, and heights go from twips to
            // points by dividing by 20, so 255 becomes 12.75. customHeight is written only when
            // the height is not 255.
            ws.Add(new XElement(NS + "sheetFormatPr",
                new XAttribute("defaultColWidth", Num(sheet._defColWidth / (double)XLSheet.CHAR_WIDTH)),
                new XAttribute("defaultRowHeight", Num(sheet.DefaultRowHeight / 20.0)),
                sheet.DefaultRowHeight != 255 ? new XAttribute("customHeight", 1) : null,
                sheet.RowMaxLevel > 0 ? new XAttribute("outlineLevelRow", sheet.RowMaxLevel) : null,
                sheet.ColumnMaxLevel > 0 ? new XAttribute("outlineLevelCol", sheet.ColumnMaxLevel) : null));

            XElement cols = new XElement(NS + "cols");
            for (int c = 0; c < sheet.Columns.Count; c++)
            {
                XLColumn col = sheet.Columns[c];
                // A column is written only if it has its own width, is hidden or is outlined, each
                // as a one-column span (min = max = c + 1). A custom width is twips divided by
                // TwipsPerChar.
                if (col.Width >= 0 || !col.Visible || col.OutlineLevel > 0)
                {
                    double w = col.Width >= 0 ? col.Width / _book.TwipsPerChar : sheet._defColWidth / (double)XLSheet.CHAR_WIDTH;
                    cols.Add(new XElement(NS + "col", new XAttribute("min", c + 1), new XAttribute("max", c + 1), new XAttribute("width", Num(w)),
                        col.Width >= 0 ? new XAttribute("customWidth", 1) : null, col.Visible ? null : new XAttribute("hidden", 1),
                        col.OutlineLevel > 0 ? new XAttribute("outlineLevel", col.OutlineLevel) : null));
                }
            }
            // Adding null adds nothing, so no empty cols element is written.
            ws.Add(cols.HasElements ? cols : null);

            XElement data = new XElement(NS + "sheetData");
            for (int r = 0; r < sheet.Rows.Count; r++)
            {
                XLRow row = sheet.Rows[r];
                XElement xr = new XElement(NS + "row", new XAttribute("r", r + 1),
                    row.Height >= 0 ? new XAttribute[] { new XAttribute("ht", Num(row.Height / 20.0)), new XAttribute("customHeight", 1) } : null,
                    row.Visible ? null : new XAttribute("hidden", 1),
                    row.OutlineLevel > 0 ? new XAttribute("outlineLevel", row.OutlineLevel) : null);
                for (int c = 0; row._cells != null && c < row._cells.Count; c++)
                {
                    XElement xc = WriteCell(sheet, row._cells[c], r, c);
                    if (xc != null) xr.Add(xc);
                }
                // A row is kept if it has cells or any attribute besides r; a row with default
                // height, visible and not outlined, and no cells, is skipped.
                if (xr.HasElements || xr.Attributes().Count() > 1)
                {
                    data.Add(xr);
                }
            }
            ws.Add(data);

            ws.Add(sheet.Locked ? new XElement(NS + "sheetProtection", new XAttribute("sheet", 1)) : null);
            if (sheet.MergedCells.Count > 0)
            {
                ws.Add(new XElement(NS + "mergeCells", new XAttribute("count", sheet.MergedCells.Count),
                    Enumerable.Range(0, sheet.MergedCells.Count).Select(i => new XElement(NS + "mergeCell", new XAttribute("ref", sheet.MergedCells[i].ToString())))));
            }
            return ws;
        }
        /// <summary>
        /// Returns null when there is nothing to write; otherwise gives the c element with its
        /// style, type, formula and value.
        /// </summary>
        private XElement WriteCell(XLSheet sheet, XLCell cell, int r, int c)
        {
            if (cell == null)
            {
                return null;
            }
            object v = cell.Value;
            XElement f;
            // A formula from the sheet's table formulas takes precedence over the cell's own
            // formula.
            if (!sheet._tableFormulas.TryGetValue(cell, out f) && cell._formula != null)
            {
                f = new XElement(NS + "f", cell._formula.Text);
            }
            // StyleIndex is called even for empty cells, so a styled empty cell is still written
            // to carry its format.
            int s = StyleIndex(cell.Style, v);
            if (v == null && f == null && s == 0)
            {
                return null;
            }
            string t = null, text = null;
            TypeCode code = v == null ? TypeCode.Empty : Type.GetTypeCode(v.GetType());
            if (v is bool)
            {
                t = "b";
                text = (bool)v ? "1" : "0";
            }
            else if (v is Exception)
            {
                t = "e";
                // The error is written by its text after passing through its code; messages that
                // are not error texts become #VALUE!, and a DivideByZeroException with any other
                // message becomes #DIV/0!.
                text = XLCell.GetErrorValue(XLCell.GetErrorCode((Exception)v)).Message;
            }
            else if (v is DateTime)
            {
                // A date is stored as its serial number with no t attribute; StyleIndex has
                // already given it a date format.
                text = Num(XLCell.ToExcelDate((DateTime)v, _book._use1904DateSystem));
            }
            else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                text = Num(Convert.ToDouble(v, INV));
            }
            else if (v != null && f != null)
            {
                // Text produced by a formula is written inline as "str" and is not added to the
                // shared strings.
                t = "str";
                text = v.ToString();
            }
            else if (v != null)
            {
                // Other values are written as shared strings, with the value's index in the string
                // table as the cell value.
                t = "s";
                _sst.Add(v.ToString());
                text = _sst.IndexOf(v.ToString()).ToString(INV);
            }
            return new XElement(NS + "c", new XAttribute("r", XLCellRange.CellName(r, c)),
                s != 0 ? new XAttribute("s", s) : null, t != null ? new XAttribute("t", t) : null,
                f, text != null ? new XElement(NS + "v", text) : null);
        }
        private static string Num(double d)
        {
            // "R" formatting keeps enough digits for the double to read back as the same value.
            return d.ToString("R", INV);
        }
        #endregion
    }
}
