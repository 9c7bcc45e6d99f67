/*
 * Checks the spreadsheet library's workbook by writing books to .xlsx streams and reading back
 * chosen XML parts, and by loading hand-built packages. Save, Part and Cell serve the writing
 * side: a book is saved to a rewound MemoryStream, and any number of package parts are then read
 * from that same stream. Load builds a minimal zip package from raw XML strings so the reader can
 * be tested against input the library did not write itself. Each test sets the current culture to
 * invariant in the constructor and restores it in Dispose, so number and date text does not depend
 * on the machine.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml.Linq;
using C1.Phone.Excel;
using Xunit;

namespace MyUnits.Tests
{
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// SpreadsheetML main namespace; used both to query saved parts and to stamp it onto the
        /// worksheet XML that Load builds.
        /// </summary>
        static readonly XNamespace NS = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        /// <summary>
        /// A field initializer runs before the constructor body, so this holds the culture as it
        /// was before the switch to invariant; Dispose puts it back.
        /// </summary>
        readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public ExcelTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }
        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
        }

        /// <summary>
        /// The stream is rewound after saving so that a Load or Part call can read it from the
        /// start.
        /// </summary>
        static MemoryStream Save(C1XLBook book)
        {
            MemoryStream ms = new MemoryStream();
            book.Save(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
        /// <summary>
        /// Saves the book and loads the bytes into a fresh book, so assertions see only what
        /// survived the .xlsx format.
        /// </summary>
        static C1XLBook RoundTrip(C1XLBook book)
        {
            C1XLBook loaded = new C1XLBook();
            loaded.Load(Save(book));
            return loaded;
        }
        /// <summary>
        /// Seeks to the start on every call and opens the archive with leaveOpen true, so the same
        /// stream can be queried again for another part; GetEntry returns null for a missing path,
        /// so the Open call then fails.
        /// </summary>
        static XDocument Part(Stream package, string path)
        {
            package.Seek(0, SeekOrigin.Begin);
            using (ZipArchive zip = new ZipArchive(package, ZipArchiveMode.Read, true))
            using (Stream s = zip.GetEntry(path).Open())
            {
                return XDocument.Load(s);
            }
        }
        /// <summary>
        /// Looks only in the first worksheet; Single throws when no cell, or more than one, has the
        /// given A1 reference.
        /// </summary>
        static XElement Cell(Stream package, string a1)
        {
            return Part(package, "xl/worksheets/sheet1.xml").Descendants(NS + "c").Single(c => (string)c.Attribute("r") == a1);
        }
        // an .xlsx package as another program writes it: workbook, its relationships, and the given parts of xl/
        static C1XLBook Load(string workbookPr, string sheets, params string[] parts)
        {
            // Parts come in path/XML pairs: an even index is a path under xl/, the next item is
            // its XML. Relationship ids are rId0, rId1, … by pair index, so the first part gets
            // rId0 and sheet elements must name the id of their worksheet's pair. A worksheet part
            // gets type "worksheet"; any other part gets its file name without ".xml", e.g.
            // styles.xml gives "styles".
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                Action<string, string> add = (path, xml) =>
                {
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(path).Open()))
                        w.Write(xml);
                };
                string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                add("_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='r1' Type='" + rel + "/officeDocument' Target='xl/workbook.xml'/></Relationships>");
                add("xl/workbook.xml", "<workbook xmlns='" + NS.NamespaceName + "' xmlns:r='" + rel + "'>" + workbookPr + "<sheets>" + sheets + "</sheets></workbook>");
                string rels = "";
                for (int i = 0; i < parts.Length; i += 2)
                {
                    // Only the bare "<worksheet>" tag gets the namespace added; shared strings and
                    // style sheets must carry their own xmlns.
                    add("xl/" + parts[i], parts[i + 1].Replace("<worksheet>", "<worksheet xmlns='" + NS.NamespaceName + "'>"));
                    string type = parts[i].StartsWith("worksheets/") ? "worksheet" : parts[i].Replace(".xml", "");
                    rels += "<Relationship Id='rId" + i / 2 + "' Type='" + rel + "/" + type + "' Target='" + parts[i] + "'/>";
                }
                add("xl/_rels/workbook.xml.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'>" + rels + "</Relationships>");
            }
            // The archive must be disposed before this rewind, since that writes the zip directory
            // the loader needs.
            ms.Seek(0, SeekOrigin.Begin);
            C1XLBook book = new C1XLBook();
            book.Load(ms);
            return book;
        }
        /// <summary>
        /// UTF-8 bytes with no byte order mark, since GetBytes does not add one.
        /// </summary>
        static MemoryStream Csv(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void NewBook_WritesValuesAndBackColour_ToXlsx()
        {
            C1XLBook book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];
            Assert.Equal("Sheet1", sheet.Name);
            sheet[0, 0].Value = "Name";
            sheet[0, 1].Value = "Value";
            // The style is created against the book and one instance is shared by both header
            // cells.
            XLStyle header = new XLStyle(book);
            header.BackColor = Colors.Yellow;
            sheet[0, 0].Style = header;
            sheet[0, 1].Style = header;
            sheet[1, 0].Value = "Taxi";
            sheet[1, 1].Value = 3.5;

            MemoryStream ms = Save(book);
            XDocument styles = Part(ms, "xl/styles.xml");
            // B1's s attribute indexes cellXfs, and that xf's fillId indexes the fills list; this
            // follows both hops to reach the fill actually written.
            XElement xf = styles.Descendants(NS + "cellXfs").Elements().ElementAt((int)Cell(ms, "B1").Attribute("s"));
            XElement fill = styles.Descendants(NS + "fill").ElementAt((int)xf.Attribute("fillId")).Element(NS + "patternFill");
            Assert.Equal("solid", (string)fill.Attribute("patternType"));
            // ARGB hex: alpha FF then the yellow RGB.
            Assert.Equal("FFFFFF00", (string)fill.Element(NS + "fgColor").Attribute("rgb"));
            // An unstyled cell carries no s attribute at all.
            Assert.Null(Cell(ms, "A2").Attribute("s"));
            string[] strings = Part(ms, "xl/sharedStrings.xml").Descendants(NS + "t").Select(t => t.Value).ToArray();
            Assert.Equal(new[] { "Name", "Value", "Taxi" }, strings);
            // A2 is a shared string, so its value is an index into the string table: Taxi is the
            // third entry, index 2.
            Assert.Equal("2", (string)Cell(ms, "A2").Element(NS + "v"));
            Assert.Equal("3.5", (string)Cell(ms, "B2").Element(NS + "v"));
        }

        [Fact]
        public void Load_ReadsCellTextAndFormattedText()
        {
            // Pair order fixes the ids: sharedStrings rId0, sheet1 rId1, sheet2 rId2, styles rId3,
            // matching the r:id values of the two sheet elements.
            C1XLBook book = Load("", "<sheet name='Countries' sheetId='1' r:id='rId1'/><sheet name='Second' sheetId='2' r:id='rId2'/>",
                "sharedStrings.xml", "<sst xmlns='" + NS.NamespaceName + "'><si><t>Name</t></si><si><r><t>Rich </t></r><r><t>text</t></r></si></sst>",
                "worksheets/sheet1.xml", "<worksheet><sheetData>" +
                    "<row r='1'><c r='A1' t='s'><v>0</v></c><c r='B1' t='inlineStr'><is><t>inline</t></is></c><c r='C1'><v>42</v></c>" +
                    "<c r='D1' t='b'><v>1</v></c><c r='E1' t='e'><v>#N/A</v></c></row>" +
                    "<row r='3'><c r='A3' s='1'><v>41035</v></c><c r='B3' s='2'><v>0.125</v></c><c r='C3' s='3' t='s'><v>1</v></c><c r='D3' s='4'><v>3.7</v></c><c r='G3' s='3'/></row>" +
                    "<row r='5'><c r='A5'><f t='shared' ref='A5:B5' si='0'>C1*2</f><v>84</v></c><c r='B5'><f t='shared' si='0'/></c><c r='C5'><f>B2*2</f><v></v></c></row>" +
                    "</sheetData></worksheet>",
                "worksheets/sheet2.xml", "<worksheet><sheetData/></worksheet>",
                "styles.xml", "<styleSheet xmlns='" + NS.NamespaceName + "'><numFmts count='1'><numFmt numFmtId='164' formatCode='yyyy\\-mm\\-dd'/></numFmts>" +
                    "<fills><fill><patternFill patternType='none'/></fill><fill><patternFill patternType='gray125'/></fill>" +
                    "<fill><patternFill patternType='solid'><fgColor rgb='FF00FF00'/></patternFill></fill></fills>" +
                    "<cellXfs><xf numFmtId='0' fillId='0'/><xf numFmtId='164' fillId='0'/><xf numFmtId='10' fillId='0'/><xf numFmtId='0' fillId='2'/><xf numFmtId='1' fillId='0'/></cellXfs></styleSheet>");

            Assert.Equal(2, book.Sheets.Count);
            // Sheets can be found by name regardless of case.
            Assert.Same(book.Sheets[1], book.Sheets["second"]);
            XLSheet sheet = book.Sheets[0];
            Assert.Equal("Countries", sheet.Name);
            Assert.Equal("Name", sheet.GetCell(0, 0).Text);
            Assert.Equal("inline", sheet.GetCell(0, 1).Text);
            Assert.Equal("42", sheet.GetCell(0, 2).Text);
            Assert.Equal("TRUE", sheet.GetFormattedText(0, 3));
            Assert.Equal("#N/A", sheet.GetFormattedText(0, 4));
            // Row 2 is absent from sheetData, so no cell is created for it.
            Assert.Null(sheet.GetCell(1, 0));
            // Style 1 carries the custom date format 164, so the stored serial number is read back
            // as a DateTime.
            Assert.Equal(new DateTime(2012, 5, 6), sheet.GetCell(2, 0).Value);
            Assert.Equal("2012-05-06", sheet.GetFormattedText(2, 0));
            // Style 2 uses built-in format 10, a percentage with two decimals: 0.125 gives
            // "12.50%".
            Assert.Equal("12.50%", sheet.GetFormattedText(2, 1));
            // A rich-text shared string is read as the concatenation of its runs' text.
            Assert.Equal("Rich text", sheet.GetCell(2, 2).Text);
            Assert.Equal(Color.FromArgb(255, 0, 255, 0), sheet.GetCell(2, 2).Style.BackColor);
            // Built-in format 1 rounds to a whole number: 3.7 gives "4".
            Assert.Equal("4", sheet.GetFormattedText(2, 3));
            // The empty styled cell G3 still counts, making seven columns A to G.
            Assert.Equal(7, sheet.Columns.Count);
            Assert.Equal("", sheet.GetCell(2, 6).Text);
            Assert.Equal("84", sheet.GetCell(4, 0).Text);
            // B5 shares A5's formula: moving C1*2 one column right gives D1*2.
            Assert.Equal("D1*2", sheet.GetCell(4, 1).Formula);
            Assert.Equal("B2*2", sheet.GetCell(4, 2).Formula);
            // An empty v element leaves the value null while the formula is kept.
            Assert.Null(sheet.GetCell(4, 2).Value);
        }

        [Fact]
        public void Load_SheetBySheet_GivesTheCellsOfAWholeLoad()
        {
            C1XLBook book = new C1XLBook();
            book.Sheets[0][1, 2].Value = "a";
            XLSheet second = book.Sheets.Add("Second");
            second[0, 0].Value = 2.5;
            second[0, 1].Formula = "Sheet1!C2&A1";
            MemoryStream ms = Save(book);

            C1XLBook loaded = new C1XLBook();
            // With false only the sheet list is read; the second sheet exists by name but holds no
            // cells yet.
            loaded.Load(ms, false);
            Assert.Equal("Second", loaded.Sheets[1].Name);
            Assert.Null(loaded.Sheets[1].GetCell(0, 0));
            // Each sheet is then filled from the same stream; a further load of the first sheet
            // with true is expected to throw FormatException.
            loaded.Sheets[0].Load(ms, false);
            loaded.Sheets[1].Load(ms, true);
            Assert.Throws<FormatException>(() => loaded.Sheets[0].Load(ms, true));
            // Both books are saved again and every worksheet part is compared as text, so a
            // sheet-by-sheet load must give exactly the cells of a full round trip.
            MemoryStream whole = Save(RoundTrip(book)), bySheet = Save(loaded);
            for (int i = 1; i <= 2; i++)
            {
                Assert.Equal(Part(whole, "xl/worksheets/sheet" + i + ".xml").ToString(), Part(bySheet, "xl/worksheets/sheet" + i + ".xml").ToString());
            }
        }

        [Fact]
        public void Csv_LoadsAndSaves()
        {
            XLSheet sheet = new C1XLBook().Sheets[0];
            // The quoted field keeps its comma and is read as one cell.
            sheet.LoadCsv(Csv("Name,Price\nTaxi,3.5\n\"Hotel, 2 nights\",80\n"));
            Assert.Equal("Hotel, 2 nights", sheet.GetCell(2, 0).Text);
            Assert.Equal("3.5", sheet.GetCell(1, 1).Text);

            MemoryStream ms = new MemoryStream();
            sheet.SaveCsv(ms);
            // Lines are joined with Environment.NewLine and the last line has no terminator, so
            // the split yields exactly three items.
            Assert.Equal(new[] { "Name,Price", "Taxi,3.5", "\"Hotel, 2 nights\",80" },
                Encoding.UTF8.GetString(ms.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void SheetSettings_AreKeptThroughSaveAndLoad()
        {
            C1XLBook book = new C1XLBook();
            XLSheet s = book.Sheets[0];
            s.Name = "Data";
            s[3, 2].Value = 1.0;
            s.DefaultRowHeight = 300;
            s.Rows[1].Height = 600;
            s.Columns[1].Width = 2100;
            s.Rows[2].OutlineLevel = 2;
            s.Columns[0].OutlineLevel = 1;
            s.Rows[3].Visible = false;
            s.Columns[2].Visible = false;
            s.ShowGridLines = false;
            s.ShowHeaders = false;
            s.Scale = 150;
            s.TabColor = Colors.Red;
            s.Locked = true;
            s.OutlinesBelow = false;
            s.Rows.Frozen = 1;
            s.Columns.Frozen = 2;
            // Arguments are row from, row to, column from, column to: rows 4–5 and columns 0–1
            // give A5:B6.
            s.MergedCells.Add(new XLCellRange(s, 4, 5, 0, 1));
            s.SelectedCells.Clear();
            s.SelectedCells.Add(new XLCellRange(s, 2, 3, 2, 3));
            // The clone belongs to no book until it is added, and its name is changed first so
            // that adding it does not clash with "Data".
            XLSheet copy = s.Clone();
            Assert.Null(copy.Book);
            copy.Name = "Copy";
            copy.Visible = false;
            copy.SelectedCells.Clear();
            copy.SelectedCells.Add(new XLCellRange(copy, 0, 0, 5, 5));
            book.Sheets.Add(copy);
            Assert.Equal("C3:D4", s.SelectedCells[0].ToString());

            C1XLBook loaded = RoundTrip(book);
            XLSheet l = loaded.Sheets["Data"];
            Assert.True(l.Visible);
            Assert.Equal(300, l.DefaultRowHeight);
            Assert.Equal(600, l.Rows[1].Height);
            Assert.Equal(2100, l.Columns[1].Width);
            // Column 0 got only an outline level, no width, and reads back -1.
            Assert.Equal(-1, l.Columns[0].Width);
            // The highest outline levels set on any row and column come back as RowMaxLevel and
            // ColumnMaxLevel.
            Assert.Equal(2, l.RowMaxLevel);
            Assert.Equal(1, l.ColumnMaxLevel);
            Assert.False(l.Rows[3].Visible);
            Assert.False(l.Columns[2].Visible);
            Assert.False(l.ShowGridLines);
            Assert.False(l.ShowHeaders);
            Assert.Equal(150, l.Scale);
            Assert.Equal(Colors.Red, l.TabColor);
            Assert.True(l.Locked);
            Assert.False(l.OutlinesBelow);
            // Only OutlinesBelow was changed; OutlinesRight keeps its true value.
            Assert.True(l.OutlinesRight);
            Assert.Equal(1, l.Rows.Frozen);
            Assert.Equal(2, l.Columns.Frozen);
            Assert.Equal("A5:B6", l.MergedCells[0].ToString());
            Assert.Equal("C3:D4", l.SelectedCells[0].ToString());
            XLSheet c = loaded.Sheets[1];
            Assert.Equal("Copy", c.Name);
            Assert.False(c.Visible);
            // The copy's selection, row 0 and column 5, reads back as F1, separate from the
            // original's C3:D4.
            Assert.Equal("F1", c.SelectedCells[0].ToString());
            Assert.Equal(1.0, c.GetCell(3, 2).Value);
            Assert.Equal(2, c.Columns.Frozen);
        }

        [Fact]
        public void Formulas_AreCopiedAndKept()
        {
            C1XLBook book = new C1XLBook();
            XLSheet s = book.Sheets[0];
            s[0, 0].Value = 1.0;
            s[0, 1].Value = 2.0;
            // A leading "=" is dropped when the formula is stored.
            s[1, 0].Formula = "=A1+$B$1";
            // Copying from row 1, column 0 to row 2, column 2 shifts relative references by one
            // row and two columns: A1 becomes C2 while $B$1 stays.
            s.CopyFormula(1, 0, 2, 2);
            Assert.Equal("A1+$B$1", s[1, 0].Formula);
            Assert.Equal("C2+$B$1", s[2, 2].Formula);

            XLSheet l = RoundTrip(book).Sheets[0];
            Assert.Equal("A1+$B$1", l.GetCell(1, 0).Formula);
            Assert.Equal("C2+$B$1", l.GetCell(2, 2).Formula);
        }

        [Fact]
        public void SheetNames_FollowExcelRules()
        {
            C1XLBook book = new C1XLBook();
            XLSheet s1 = book.Sheets[0];
            // Empty names, names with a colon and names longer than 31 characters are rejected.
            foreach (string bad in new[] { "", "a:b", new string('x', 32) })
            {
                Assert.Throws<ArgumentException>(() => s1.Name = bad);
            }
            XLSheet s2 = book.Sheets.Add();
            Assert.Equal("Sheet2", s2.Name);
            // Names are compared regardless of case, so "SHEET1" clashes with Sheet1.
            Assert.Throws<ArgumentException>(() => s2.Name = "SHEET1");
            s1.Name = "Sheet1";
            // After renaming Sheet1 to Sheet3, a new sheet gets Sheet4, the next number above the
            // existing ones.
            s1.Name = "Sheet3";
            Assert.Equal("Sheet4", book.Sheets.Add().Name);
            // A clone keeps its source's name, so adding it clashes with s2.
            Assert.Throws<ArgumentException>(() => book.Sheets.Add(s2.Clone()));
        }

        [Fact]
        public void GetCell_DoesNotCreateMissingCells()
        {
            XLSheet s = new C1XLBook().Sheets[0];
            // GetCell returns null for a missing cell and, unlike the indexer, leaves the row
            // count at zero.
            Assert.Null(s.GetCell(0, 0));
            Assert.Equal(0, s.Rows.Count);
            s[2, 3].Value = "x";
            // Writing through the indexer at row 2, column 3 grows the sheet to 3 rows and 4
            // columns.
            Assert.Equal(3, s.Rows.Count);
            Assert.Equal(4, s.Columns.Count);
            Assert.Null(s.GetCell(2, 1));
            Assert.Null(s.GetCell(2, 4));
            Assert.Null(s.GetCell(3, 0));
            // Reading Text through the indexer creates the cell, as the next assertion shows.
            Assert.Equal("", s[2, 1].Text);
            Assert.NotNull(s.GetCell(2, 1));
            Assert.Equal("", s.GetFormattedText(2, 1));
        }

        [Fact]
        public void CopyFormula_ShiftsOnlyRelativeReferences()
        {
            C1XLBook book = new C1XLBook();
            XLSheet s = book.Sheets[0];
            string source = "SUM(A1:$B2)+Other!$A1+'My sheet'!A$1:B3+LOG10(C1)&\"A1\"";
            s[0, 0].Formula = source;
            // The copy shifts by +2 rows and +1 column: A1 becomes B3, $B2 becomes $B4, A$1
            // becomes B$1; LOG10 followed by "(" is a function name and "A1" inside quotes is
            // text, so neither changes.
            s.CopyFormula(0, 0, 2, 1);
            Assert.Equal("SUM(B3:$B4)+Other!$A3+'My sheet'!B$1:C5+LOG10(D3)&\"A1\"", s.GetCell(2, 1).Formula);
            Assert.Equal(source, s.GetCell(0, 0).Formula);
            s[5, 5].Formula = "B2+A1";
            // Shifting by −1 row and −1 column moves B2 to A1, while A1 would reach row 0 and
            // becomes #REF!.
            s.CopyFormula(5, 5, 4, 4);
            Assert.Equal("A1+#REF!", s.GetCell(4, 4).Formula);
        }

        [Fact]
        public void Dates_FollowTheBooksDateSystem()
        {
            string styles = "<styleSheet xmlns='" + NS.NamespaceName + "'><numFmts><numFmt numFmtId='164' formatCode='yyyy-mm-dd'/></numFmts>" +
                "<cellXfs><xf numFmtId='0'/><xf numFmtId='164'/></cellXfs></styleSheet>";
            // Cells have no r attribute, so they are placed in order: columns 0, 1 and 2 of the
            // first row.
            string sheet = "<worksheet><sheetData><row><c s='1'><v>0</v></c><c s='1'><v>59</v></c><c s='1'><v>61</v></c></row></sheetData></worksheet>";
            XLSheet s1900 = Load("", "<sheet name='S' r:id='rId1'/>", "styles.xml", styles, "worksheets/sheet1.xml", sheet).Sheets[0];
            // In the 1900 system serials 59 and 61 map to consecutive days, so 60, the nonexistent
            // 29 February 1900, is skipped.
            Assert.Equal(new DateTime(1900, 2, 28), s1900.GetCell(0, 1).Value);
            Assert.Equal(new DateTime(1900, 3, 1), s1900.GetCell(0, 2).Value);

            // date1904 switches the book to the 1904 system, where serial 0 is 1 January 1904.
            C1XLBook book = Load("<workbookPr date1904='1'/>", "<sheet name='S' r:id='rId1'/>", "styles.xml", styles, "worksheets/sheet1.xml", sheet);
            XLSheet s = book.Sheets[0];
            Assert.Equal(new DateTime(1904, 1, 1), s.GetCell(0, 0).Value);
            s[1, 0].Value = 366.0;
            s[1, 0].Style = s.GetCell(0, 0).Style;
            // 1904 is a leap year, so adding 366 days to 1904-01-01 gives 1905-01-01.
            Assert.Equal("1905-01-01", s.GetFormattedText(1, 0));
            MemoryStream ms = Save(book);
            Assert.Equal("1", (string)Part(ms, "xl/workbook.xml").Descendants(NS + "workbookPr").Single().Attribute("date1904"));
            // Saving keeps the 1904 flag and writes A1 back as serial 0, not as a 1900-based
            // number.
            Assert.Equal("0", (string)Cell(ms, "A1").Element(NS + "v"));
        }

        [Fact]
        public void Csv_FindsSeparatorAndHandlesQuotes()
        {
            XLSheet s = new C1XLBook().Sheets[0];
            // The separator is detected from the text; a quote inside an unquoted field is kept
            // literally, and a doubled quote inside quotes gives one quote.
            s.LoadCsv(Csv("date;text;quote\n2012-01-05;\"x;y\";\"say \"\"hi\"\"\"\n5\" disk;;z"));
            Assert.Equal("2012-01-05", s.GetCell(1, 0).Text);
            Assert.Equal("x;y", s.GetCell(1, 1).Text);
            Assert.Equal("say \"hi\"", s.GetCell(1, 2).Text);
            Assert.Equal("5\" disk", s.GetCell(2, 0).Text);
            // An empty field between two separators creates no cell.
            Assert.Null(s.GetCell(2, 1));
            Assert.Equal("z", s.GetCell(2, 2).Text);

            XLSheet t = new C1XLBook().Sheets[0];
            t.LoadCsv(Csv("1.5;2.5\n1;2"));
            Assert.Equal("2.5", t.GetCell(0, 1).Text);
            t[1, 1].Value = "x\"y";
            MemoryStream ms = new MemoryStream();
            t.SaveCsv(ms);
            // Saving always uses commas, and a value with a quote is wrapped in quotes with the
            // quote doubled.
            Assert.EndsWith("1,\"x\"\"y\"", Encoding.UTF8.GetString(ms.ToArray()));
        }

        [Fact]
        public void FrozenPanes_ActivePaneHoldsTheSelection()
        {
            C1XLBook book = new C1XLBook();
            XLSheet s = book.Sheets[0];
            s.Rows.Frozen = 2;
            s.Columns.Frozen = 1;
            // Each tuple is row, column and expected pane: with two frozen rows and one frozen
            // column, rows 0–1 are above the split and column 0 left of it.
            foreach (var c in new[] { Tuple.Create(0, 0, "topLeft"), Tuple.Create(0, 3, "topRight"), Tuple.Create(4, 0, "bottomLeft"), Tuple.Create(4, 3, "bottomRight") })
            {
                s.SelectedCells.Clear();
                s.SelectedCells.Add(new XLCellRange(s, c.Item1, c.Item1, c.Item2, c.Item2));
                XElement pane = Part(Save(book), "xl/worksheets/sheet1.xml").Descendants(NS + "pane").Single();
                Assert.Equal(c.Item3, (string)pane.Attribute("activePane"));
                // The first unfrozen cell, row 2 and column 1, is B3.
                Assert.Equal("B3", (string)pane.Attribute("topLeftCell"));
            }
            s[1, 0].Value = "hidden rows";
            s.Rows[0].Visible = s.Rows[1].Visible = false;
            s.SelectedCells.Clear();
            s.SelectedCells.Add(new XLCellRange(s, 2, 2, 3, 3));
            // With both frozen rows hidden, a selection at row 2, column 3 is expected in topRight
            // instead of bottomRight.
            Assert.Equal("topRight", (string)Part(Save(book), "xl/worksheets/sheet1.xml").Descendants(NS + "pane").Single().Attribute("activePane"));
        }
    }
}
