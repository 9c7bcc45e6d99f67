/*
 * Runs a round trip through the spreadsheet library: it fills the first sheet in memory and saves
 * it to the .xlsx path given as the first argument, or to example.xlsx. It then loads that file
 * into a second book, prints every cell with any formula, and exports the reloaded sheet as CSV
 * beside it.
 */
using System;
using System.IO;
using System.Windows.Media;
using C1.Phone.Excel;

namespace ExcelExample
{
    // Builds a book with values, a coloured header and formulas, saves it as .xlsx, loads it back,
    // prints the cells and writes the sheet as CSV.
    class Program
    {
        static void Main(string[] args)
        {
            // A relative path is made absolute against the current directory, so the printed
            // locations are complete.
            string path = Path.GetFullPath(args.Length > 0 ? args[0] : "example.xlsx");

            C1XLBook book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];
            sheet.Name = "Expenses";
            XLStyle header = new XLStyle(book);
            header.BackColor = Colors.Yellow;
            string[] titles = { "Item", "Price", "Quantity", "Total" };
            for (int c = 0; c < titles.Length; c++)
            {
                sheet[0, c].Value = titles[c];
                sheet[0, c].Style = header;
            }
            // Each row holds a name, a price and a quantity; prices must stay boxed doubles and
            // quantities ints for the casts below.
            object[,] items = { { "Taxi", 12.5, 2 }, { "Hotel", 80.0, 3 }, { "Museum", 9.0, 4 } };
            double sum = 0;
            for (int r = 1; r <= 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    sheet[r, c].Value = items[r - 1, c];
                }
                // the formula is written once and copied down; the value is its result as Excel would store it
                if (r == 1)
                {
                    // Sheet indices start at 0 while Excel rows start at 1, so sheet row 1 is
                    // Excel row 2.
                    sheet[1, 3].Formula = "B2*C2";
                }
                else
                {
                    sheet.CopyFormula(1, 3, r, 3);
                }
                // The totals are 12.5*2 = 25, 80*3 = 240 and 9*4 = 36, so sum reaches 301 for the
                // Sum row.
                sheet[r, 3].Value = (double)items[r - 1, 1] * (int)items[r - 1, 2];
                sum += (double)sheet[r, 3].Value;
            }
            sheet[4, 0].Value = "Sum";
            // D2:D4 covers sheet rows 1 to 3 of column 3, the three totals.
            sheet[4, 3].Formula = "SUM(D2:D4)";
            sheet[4, 3].Value = sum;
            using (FileStream fs = File.Create(path))
            {
                book.Save(fs);
            }
            Console.WriteLine("Saved " + path);

            C1XLBook loaded = new C1XLBook();
            using (FileStream fs = File.OpenRead(path))
            {
                loaded.Load(fs);
            }
            XLSheet s = loaded.Sheets[0];
            Console.WriteLine("Sheet " + s.Name + ", " + s.Rows.Count + " rows, " + s.Columns.Count + " columns:");
            for (int r = 0; r < s.Rows.Count; r++)
            {
                string line = "";
                for (int c = 0; c < s.Columns.Count; c++)
                {
                    // Positions without a cell print as empty text.
                    XLCell cell = s.GetCell(r, c);
                    string text = cell == null ? "" : cell.Text;
                    if (cell != null && cell.Formula != null)
                    {
                        text += " (=" + cell.Formula + ")";
                    }
                    line += (c > 0 ? " | " : "") + text;
                }
                Console.WriteLine(line);
            }

            // The CSV takes the workbook's name with a .csv extension.
            string csv = Path.ChangeExtension(path, ".csv");
            s.SaveCsv(csv);
            Console.WriteLine("Saved " + csv + ":");
            Console.WriteLine(File.ReadAllText(csv));
        }
    }
}
