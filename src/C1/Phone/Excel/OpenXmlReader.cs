/*
 * Loads a workbook from an .xlsx zip package into a C1XLBook. Open reads the package relationships
 * to find the workbook part, then the workbook's sheet list, its relationships, the shared strings
 * and the cell styles, and keeps them in fields that ReadSheet relies on. So Open must run before
 * any sheet is read. Load rebuilds the book's sheet list in package order and, when asked, fills
 * each sheet. LoadSheet fills one sheet later by index. ReadSheet reads the view, formats, cell
 * data, columns, merges and protection of a sheet part, and ReadData turns each cell's XML into a
 * value, style and formula.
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
    /// Reads a book and its sheets from an .xlsx package (SpreadsheetML).
    /// </summary>
    internal class OpenXmlReader
    {
        /// <summary>
        /// NS is the SpreadsheetML element namespace, NSR the namespace of r:id attributes, and NSP
        /// the namespace of the elements inside .rels parts.
        /// </summary>
        internal static readonly XNamespace NS = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        internal static readonly XNamespace NSR = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        internal static readonly XNamespace NSP = "http://schemas.openxmlformats.org/package/2006/relationships";

        private C1XLBook _book;
        private ZipPackage _zip;
        /// <summary>
        /// Sheet elements in workbook order; index i here is the book's sheet index i because Load
        /// adds sheets in this order.
        /// </summary>
        private List<XElement> _sheets;
        /// <summary>
        /// Maps each workbook relationship Id to its resolved part path, which ReadSheet looks up
        /// by a sheet's r:id.
        /// </summary>
        private Dictionary<string, string> _rels;
        private List<string> _strings = new List<string>();
        /// <summary>
        /// One entry per cellXfs element, at the same position, so a cell's s attribute indexes it
        /// directly; an entry is null when the format is General and there is no solid fill.
        /// </summary>
        private List<XLStyle> _styles = new List<XLStyle>();

        internal OpenXmlReader(C1XLBook book)
        {
            _book = book;
        }

        #region ** entry points
        // loads the list of sheets of the package into the book, and with fill every sheet's contents
        internal void Load(Stream stream, bool fill)
        {
            using (Open(stream))
            {
                // The package's sheets replace any sheets the book already holds.
                _book.Sheets.Clear();
                for (int i = 0; i < _sheets.Count; i++)
                {
                    XLSheet sheet = _book.Sheets.Add((string)_sheets[i].Attribute("name"));
                    string state = (string)_sheets[i].Attribute("state");
                    // veryHidden maps to 2, hidden to 1, and any other or missing state to 0.
                    sheet._hidden = state == "veryHidden" ? (byte)2 : state == "hidden" ? (byte)1 : (byte)0;
                    if (fill) ReadSheet(sheet, i);
                }
            }
        }
        internal void LoadSheet(string fileName, int index)
        {
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                LoadSheet(fs, index);
            }
        }
        // loads the sheet at an index of the package into the book's sheet at that index
        internal void LoadSheet(Stream stream, int index)
        {
            using (Open(stream))
            {
                // The index must be valid in both the package list and the book, which holds when
                // the book's sheet list came from Load on the same package.
                ReadSheet(_book.Sheets[index], index);
            }
        }
        #endregion

        #region ** book parts
        private ZipPackage Open(Stream stream)
        {
            _zip = ZipPackage.Open(stream);
            // Rels("") reads the package-level "_rels/.rels"; the relationship whose type ends in
            // "/officeDocument" names the workbook part, and "xl/workbook.xml" is used when none
            // is found.
            string bookPath = Rels("").Where(r => r.Key.EndsWith("/officeDocument")).Select(r => r.Value).FirstOrDefault() ?? "xl/workbook.xml";
            XElement wb = _zip.Read(bookPath).Root;
            XElement pr = wb.Element(NS + "workbookPr");
            _book._use1904DateSystem = pr != null && Bool(pr, "date1904", false);
            _sheets = wb.Elements(NS + "sheets").Elements(NS + "sheet").ToList();
            _rels = new Dictionary<string, string>();
            string sst = null, styles = null;
            // Targets in the workbook's .rels part are resolved against the workbook's folder
            // before they are stored.
            foreach (XElement r in _zip.Read(RelsPath(bookPath)).Root.Elements(NSP + "Relationship"))
            {
                string type = (string)r.Attribute("Type"), target = Resolve(bookPath, (string)r.Attribute("Target"));
                _rels[(string)r.Attribute("Id")] = target;
                if (type.EndsWith("/sharedStrings")) sst = target;
                if (type.EndsWith("/styles")) styles = target;
            }
            if (sst != null)
            {
                // Each si element is one shared string, so its position matches the index that "s"
                // cells store; rich-text runs are joined into plain text.
                foreach (XElement si in _zip.Read(sst).Root.Elements(NS + "si"))
                {
                    _strings.Add(InlineText(si));
                }
            }
            if (styles != null)
            {
                ReadStyles(_zip.Read(styles).Root);
            }
            return _zip;
        }
        private IEnumerable<KeyValuePair<string, string>> Rels(string part)
        {
            XDocument doc = _zip.Read(RelsPath(part));
            // A missing relationships part yields an empty sequence rather than an error.
            if (doc == null)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
            return doc.Root.Elements(NSP + "Relationship").Select(r => new KeyValuePair<string, string>((string)r.Attribute("Type"), Resolve(part, (string)r.Attribute("Target"))));
        }
        private static string RelsPath(string part)
        {
            // For example, "xl/workbook.xml" gives "xl/_rels/workbook.xml.rels", and the empty
            // part "" gives "_rels/.rels".
            int i = part.LastIndexOf('/') + 1;
            return part.Substring(0, i) + "_rels/" + part.Substring(i) + ".rels";
        }
        // a relationship target is relative to the folder of its source part
        private static string Resolve(string part, string target)
        {
            if (target.StartsWith("/"))
            {
                return target.Substring(1);
            }
            // For example, part "xl/workbook.xml" with target "worksheets/sheet1.xml" drops
            // "workbook.xml" and gives "xl/worksheets/sheet1.xml"; a ".." segment removes the last
            // folder instead.
            List<string> path = part.Split('/').ToList();
            path.RemoveAt(path.Count - 1);
            foreach (string s in target.Split('/'))
            {
                if (s == "..") path.RemoveAt(path.Count - 1);
                else if (s != ".") path.Add(s);
            }
            return string.Join("/", path);
        }
        private static string InlineText(XElement e)
        {
            return string.Concat(e.Elements(NS + "t").Concat(e.Elements(NS + "r").Elements(NS + "t")).Select(t => t.Value));
        }
        private void ReadStyles(XElement root)
        {
            Dictionary<int, string> formats = new Dictionary<int, string>();
            foreach (XElement f in root.Elements(NS + "numFmts").Elements(NS + "numFmt"))
            {
                formats[(int)f.Attribute("numFmtId")] = (string)f.Attribute("formatCode");
            }
            List<Color?> fills = root.Elements(NS + "fills").Elements(NS + "fill").Select(f =>
            {
                XElement p = f.Element(NS + "patternFill");
                // Only solid pattern fills give a back color, taken from fgColor; other fills give
                // null.
                return p != null && (string)p.Attribute("patternType") == "solid" ? ReadColor(p.Element(NS + "fgColor")) : null;
            }).ToList();
            foreach (XElement xf in root.Elements(NS + "cellXfs").Elements(NS + "xf"))
            {
                int numFmt = (int?)xf.Attribute("numFmtId") ?? 0, fill = (int?)xf.Attribute("fillId") ?? 0;
                Color? back = fill < fills.Count ? fills[fill] : null;
                string fmt;
                // Custom number formats take priority over the built-in table; an id that is in
                // neither leaves fmt null, which counts as General.
                if (!formats.TryGetValue(numFmt, out fmt) && numFmt < XLStyle._builtInFormats.Length)
                {
                    fmt = XLStyle._builtInFormats[numFmt];
                }
                bool general = string.IsNullOrEmpty(fmt) || fmt == "General";
                XLStyle style = null;
                if (!general || back != null)
                {
                    style = new XLStyle(_book);
                    if (!general) style.Format = fmt;
                    if (back != null) style.BackColor = back.Value;
                }
                _styles.Add(style);
            }
        }
        private static Color? ReadColor(XElement e)
        {
            string rgb = e == null ? null : (string)e.Attribute("rgb");
            if (rgb != null && rgb.Length >= 6)
            {
                // Only the last six hex digits are used and alpha is forced to 255, so "FF00FF00"
                // gives red 0, green 255, blue 0.
                int v = int.Parse(rgb.Substring(rgb.Length - 6), NumberStyles.HexNumber);
                return Color.FromArgb(255, (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            if (e != null && e.Attribute("indexed") != null)
            {
                return XLStyle.ColorFromIndex((short)(int)e.Attribute("indexed"));
            }
            // Colors given another way, such as by theme, are read as no color.
            return null;
        }
        #endregion

        #region ** sheet part
        private void ReadSheet(XLSheet sheet, int index)
        {
            // The sheet's r:id is resolved through the workbook relationships read by Open.
            XElement ws = _zip.Read(_rels[(string)_sheets[index].Attribute(NSR + "id")]).Root;
            XElement e = ws.Element(NS + "sheetPr");
            if (e != null)
            {
                Color? tab = ReadColor(e.Element(NS + "tabColor"));
                if (tab != null) sheet.TabColor = tab.Value;
                XElement outline = e.Element(NS + "outlinePr");
                if (outline != null)
                {
                    sheet.OutlinesBelow = Bool(outline, "summaryBelow", true);
                    sheet.OutlinesRight = Bool(outline, "summaryRight", true);
                }
            }
            e = ws.Elements(NS + "sheetViews").Elements(NS + "sheetView").FirstOrDefault();
            if (e != null)
            {
                sheet.ShowGridLines = Bool(e, "showGridLines", true);
                sheet.ShowHeaders = Bool(e, "showRowColHeaders", true);
                sheet.Scale = (int?)e.Attribute("zoomScale") ?? 100;
                if (!Bool(e, "defaultGridColor", true))
                {
                    // A custom grid color is a palette index, and 64 is used when colorId is
                    // absent.
                    sheet._gridColor = (short?)(int?)e.Attribute("colorId") ?? 64;
                }
                XElement pane = e.Element(NS + "pane");
                string active = "topLeft";
                // Both "frozen" and "frozenSplit" panes count; xSplit and ySplit give the number
                // of frozen columns and rows.
                if (pane != null && ((string)pane.Attribute("state") ?? "").StartsWith("frozen"))
                {
                    sheet.Columns.Frozen = (int)((double?)pane.Attribute("xSplit") ?? 0);
                    sheet.Rows.Frozen = (int)((double?)pane.Attribute("ySplit") ?? 0);
                    active = (string)pane.Attribute("activePane") ?? active;
                }
                // The selection of the active pane is preferred, and the last selection is the
                // fallback.
                XElement sel = e.Elements(NS + "selection").FirstOrDefault(s => ((string)s.Attribute("pane") ?? "topLeft") == active)
                    ?? e.Elements(NS + "selection").LastOrDefault();
                string sqref = sel == null ? null : (string)sel.Attribute("sqref");
                if (sqref != null)
                {
                    sheet.SelectedCells.Clear();
                    AddRanges(sheet, sheet.SelectedCells, sqref);
                }
            }
            e = ws.Element(NS + "sheetFormatPr");
            if (e != null)
            {
                double? h = (double?)e.Attribute("defaultRowHeight"), w = (double?)e.Attribute("defaultColWidth");
                // Row heights are in points, stored as twips at 20 per point, so 15 becomes 300.
                if (h != null) sheet._defRowHeight = (ushort)Math.Round(h.Value * 20);
                if (w != null) sheet._defColWidth = (ushort)Math.Round(w.Value * XLSheet.CHAR_WIDTH);
            }
            // Cell data is read before the column entries, so Columns.Count already reflects the
            // used columns when the spans below are clamped.
            ReadData(sheet, ws.Element(NS + "sheetData"));
            foreach (XElement col in ws.Elements(NS + "cols").Elements(NS + "col"))
            {
                bool custom = Bool(col, "customWidth", false), hidden = Bool(col, "hidden", false);
                int level = (int?)col.Attribute("outlineLevel") ?? 0, min = (int)col.Attribute("min") - 1;
                // Column entries with default width, shown, and no outline level change nothing,
                // so they are skipped.
                if (!custom && !hidden && level == 0)
                {
                    continue;
                }
                // a span that runs past the used columns (as written for "all the rest") stops at them
                int max = Math.Min((int)col.Attribute("max") - 1, Math.Max(min, sheet.Columns.Count - 1));
                for (int c = min; c <= max; c++)
                {
                    while (sheet.Columns.Count <= c) sheet.Columns.Add();
                    XLColumn xc = sheet.Columns[c];
                    // Widths are in characters and become twips through TwipsPerChar, so a width
                    // of 10 becomes 1050.
                    if (custom) xc.Width = (int)Math.Round((double)col.Attribute("width") * _book.TwipsPerChar);
                    xc.Visible = !hidden;
                    xc.OutlineLevel = level;
                }
            }
            foreach (XElement m in ws.Elements(NS + "mergeCells").Elements(NS + "mergeCell"))
            {
                AddRanges(sheet, sheet.MergedCells, (string)m.Attribute("ref"));
            }
            e = ws.Element(NS + "sheetProtection");
            sheet.Locked = e != null && Bool(e, "sheet", false);
        }
        private void ReadData(XLSheet sheet, XElement data)
        {
            if (data == null)
            {
                return;
            }
            int r = -1;
            foreach (XElement row in data.Elements(NS + "row"))
            {
                // A row without an r attribute follows the previous one, because null minus 1
                // stays null; the first such row becomes row 0.
                r = (int?)row.Attribute("r") - 1 ?? r + 1;
                while (sheet.Rows.Count <= r) sheet.Rows.Add();
                XLRow xr = sheet.Rows[r];
                if (Bool(row, "customHeight", false) && row.Attribute("ht") != null)
                {
                    xr.Height = (int)Math.Round((double)row.Attribute("ht") * 20);
                }
                xr.Visible = !Bool(row, "hidden", false);
                xr.OutlineLevel = (int?)row.Attribute("outlineLevel") ?? 0;
                // A cell whose reference is missing or cannot be parsed takes the column after the
                // previous cell, starting at 0; the parsed row rr is not used.
                int c = -1, rr;
                foreach (XElement x in row.Elements(NS + "c"))
                {
                    string a1 = (string)x.Attribute("r");
                    if (a1 == null || !XLCellRange.ParseCell(a1, out rr, out c))
                    {
                        c++;
                    }
                    XLCell cell = sheet[r, c];
                    int s = (int?)x.Attribute("s") ?? 0;
                    // The style is set before the value because ReadValue uses it to decide
                    // whether a number is a date; an out-of-range s gives no style.
                    cell.Style = s < _styles.Count ? _styles[s] : null;
                    cell.Value = ReadValue(x, cell.Style);
                    XElement f = x.Element(NS + "f");
                    if (f != null)
                    {
                        string t = (string)f.Attribute("t");
                        int si = (int?)f.Attribute("si") ?? -1;
                        if (t == "dataTable")
                        {
                            // Data-table formulas are kept as their raw XML element and are not
                            // parsed into Formula.
                            sheet._tableFormulas[cell] = f;
                        }
                        else if (t == "shared" && f.Value.Length == 0)
                        {
                            // An empty shared formula belongs to a group whose master cell was
                            // registered earlier; Copy finds nothing when the master has not been
                            // read yet.
                            sheet._sharedFormulas.Copy(si, r, c);
                        }
                        else
                        {
                            cell.Formula = f.Value;
                            // The cell that carries the text of a shared formula is registered as
                            // the master of its si group.
                            if (t == "shared") sheet._sharedFormulas.Add(si, r, c);
                        }
                    }
                }
            }
        }
        private object ReadValue(XElement x, XLStyle style)
        {
            string t = (string)x.Attribute("t"), v = (string)x.Element(NS + "v");
            if (t == "inlineStr")
            {
                XElement text = x.Element(NS + "is");
                return text == null ? null : InlineText(text);
            }
            // other programs leave the value of a formula they did not compute empty
            if (string.IsNullOrEmpty(v))
            {
                return null;
            }
            switch (t)
            {
                // The value is an index into the shared strings read by Open.
                case "s": return _strings[int.Parse(v, CultureInfo.InvariantCulture)];
                case "str": return v;
                // A boolean is true for "1" or "true" and false for any other text.
                case "b": return v == "1" || v == "true";
                case "e": return XLCell.GetErrorValue(XLCell.GetErrorCode(v));
                // A "d" value is an ISO date text parsed with its offset kind kept.
                case "d": return DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            // Any other type, including none, is a number in invariant format, such as "1.5".
            double d = double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (style != null && style._isDateFormat)
            {
                // A number under a date format is a serial date, converted under the book's 1900
                // or 1904 date system.
                return XLCell.FromExcelDate(d, _book._use1904DateSystem);
            }
            return d;
        }
        private static void AddRanges(XLSheet sheet, XLCellRangeCollection ranges, string sqref)
        {
            // A reference list is separated by spaces, and entries that Parse returns as null are
            // skipped.
            foreach (string s in sqref.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XLCellRange range = XLCellRange.Parse(sheet, s);
                if (range != null) ranges.Add(range);
            }
        }
        internal static bool Bool(XElement e, string name, bool def)
        {
            string s = (string)e.Attribute(name);
            // A missing attribute gives the default, "1" or "true" gives true, and any other text
            // gives false.
            return s == null ? def : s == "1" || s == "true";
        }
        #endregion
    }
}
