/*
 * Drives the expense app through an emulated phone: commands are sent with Do, each returning the
 * screen as text, and prompts are answered with Answer before the action that raises them. Tests
 * create expense lists, add, edit and delete expenses with photos, and then check the in-memory
 * lists, the files in isolated storage and the persisted "expensedb" element. Export tests point
 * the SKYDRIVE_FOLDER environment variable at a fresh temporary directory and read the folders,
 * photos and .xlsx workbook written there. Each test instance gets its own directory and photo
 * file, both removed in Dispose.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Media;
using C1.Phone.Excel;
using Emulator;
using Microsoft.Phone.Controls;
using MyUnits.DataModel;
using Xunit;

namespace MyUnits.Tests
{
    // Expense lists, expenses with photos and the export to the SkyDrive stand-in, driven through the device.
    public class ExpenseTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps the export directory of every test apart.
        /// </summary>
        readonly string drive = Path.Combine(Path.GetTempPath(), "ExpenseTests-" + Guid.NewGuid().ToString("N"));
        readonly string photo = Path.GetTempFileName();

        public ExpenseTests()
        {
            // A few fixed bytes, compared byte for byte with the uploaded copy in the export test.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
            Environment.SetEnvironmentVariable("SKYDRIVE_FOLDER", drive);
        }

        public void Dispose()
        {
            File.Delete(photo);
            if (Directory.Exists(drive)) Directory.Delete(drive, true);
        }

        static string NewList(Phone phone, string name)
        {
            phone.Answer(name);
            // The list name is answered before "appbar add" raises the name prompt; the returned
            // screen is the page that then opens.
            return phone.Do("appbar add");
        }

        // Adds an expense on ExpItemPage and returns the list page's screen.
        string Add(Phone phone, string name, int category, string value, bool withPhoto = false, string currency = null)
        {
            phone.Do("appbar add");
            phone.Do("type nameBox " + name);
            // Category indices as the tests use them: 0 is Transport, 1 is Accommodation.
            phone.Do("select CategoryList " + category);
            phone.Do("type valueBox " + value);
            if (currency != null) phone.Do("type currencyBox " + currency);
            // The photo chooser gets the temporary file's path before the tap that opens it.
            if (withPhoto) { phone.Answer(photo); phone.Do("tap photoImage"); }
            return phone.Do("appbar add");
        }

        /// <summary>
        /// Parses the total shown on the list page.
        /// </summary>
        static double Sum(Phone phone) { return double.Parse(phone.Text("listSumText")); }
        /// <summary>
        /// Photo paths stored on expense items are looked up in the application's isolated storage.
        /// </summary>
        static bool Stored(string file) { using (var s = IsolatedStorageFile.GetUserStoreForApplication()) return s.FileExists(file); }
        static ExpenseList List(int i) { return GlobalVars.expenses.lists[i]; }
        static string Rows(Phone phone)
        {
            // Flattens the grouped list into group headers and item names joined by "|", so one
            // string shows both grouping and order.
            var rows = ((LongListSelector)phone.Find("groupListViewer/selectorMain")).ItemsSource.Cast<GroupedListBox.GroupedListItem>();
            return string.Join("|", rows.Select(r => r.IsGroup ? r.Header : ((ExpenseItem)r.Item).name));
        }

        [Fact]
        public void NewListOpensAndShowsExpensesByCategoryWithTotal()
        {
            var phone = TestPhone.Start(3);
            Assert.Contains("/Expenses/ShowEditExpListPage.xaml", NewList(phone, "Rome"));
            Assert.Equal("Rome", phone.Text("listNameText"));
            Assert.Equal(0, Sum(phone));
            Add(phone, "Taxi", 0, "1.5");
            Add(phone, "Hotel", 1, "80");
            Add(phone, "Bus", 0, "2");
            // Items are grouped by category: Taxi and Bus under Transport, Hotel under
            // Accommodation; the total is 1.5 + 80 + 2 = 83.5.
            Assert.Equal("Transport|Taxi|Bus|Accommodation|Hotel", Rows(phone));
            Assert.Equal(83.5, Sum(phone));

            // Back returns to the main page, which lists "Rome" in quotes.
            Assert.Contains("\"Rome\"", phone.Do("back"));
            phone.Do("tap expenseList/selectorMain[0]");
            Assert.Equal("Transport|Taxi|Bus|Accommodation|Hotel", Rows(phone));
            // Reading the saved database shows that all three items were persisted.
            Assert.Equal(3, SerializeHelper<ExpenseDBClass>.loadElement("expensedb").lists.Single().items.Count);
        }

        [Fact]
        public void ExpenseIsAddedWithPhotoEditedAndDeleted()
        {
            var phone = TestPhone.Start(3);
            NewList(phone, "Rome");
            Add(phone, "Taxi", 0, "12.5", true, "EUR");
            string file = List(0).items[0].photoURL;
            Assert.True(Stored(file));
            Assert.Equal(new[] { "Taxi", "Transport", "EUR" }, new[] { List(0).items[0].name, List(0).items[0].category, List(0).items[0].currency });

            phone.Do("appbar add"); // the last currency is offered; cancel drops the new item and its photo
            Assert.Equal("EUR", phone.Text("currencyBox"));
            phone.Answer(photo);
            phone.Do("tap photoImage");
            string dropped = GlobalVars.curExpItem.photoURL;
            phone.Do("appbar cancel");
            Assert.False(Stored(dropped));
            // Only the first expense remains after the cancel.
            Assert.Single(List(0).items);

            // Index 0 is the Transport header, so index 1 is the first expense; its page shows the
            // stored photo file name.
            Assert.Contains(file, phone.Do("tap groupListViewer/selectorMain[1]/itemPanel"));
            phone.Do("type valueBox 20");
            phone.Do("appbar save");
            Assert.Equal(20, Sum(phone));
            phone.Do("menu groupListViewer/selectorMain[1] edit");
            phone.Do("type nameBox Cab");
            phone.Do("appbar save");
            Assert.Equal("Transport|Cab", Rows(phone));

            phone.Answer("ok");
            // Deleting asks for confirmation; "ok" was answered beforehand, and the photo is
            // removed along with the item.
            phone.Do("menu groupListViewer/selectorMain[1] delete");
            Assert.Equal("", Rows(phone));
            Assert.Equal(0, Sum(phone));
            Assert.False(Stored(file));
            Assert.Empty(SerializeHelper<ExpenseDBClass>.loadElement("expensedb").lists.Single().items);
        }

        [Fact]
        public void ListIsEditedAndDeletedFromItsContextMenu()
        {
            var phone = TestPhone.Start(3);
            NewList(phone, "Rome");
            Add(phone, "Taxi", 0, "3", true);
            string file = List(0).items[0].photoURL;
            phone.Do("back");
            phone.Do("menu expenseList/selectorMain[0] edit");
            Assert.Equal("Rome", phone.Text("listNameText"));
            Add(phone, "Bus", 0, "2");
            // The list reopens with Taxi still in it, so the total is 3 + 2 = 5.
            Assert.Equal(5, Sum(phone));
            phone.Do("back");

            // Cancelling the confirmation keeps the list.
            phone.Answer("cancel");
            phone.Do("menu expenseList/selectorMain[0] delete");
            Assert.Single(GlobalVars.expenses.lists);
            phone.Answer("ok");
            Assert.DoesNotContain("\"Rome\"", phone.Do("menu expenseList/selectorMain[0] delete"));
            // Deleting the list also deletes its items' photos.
            Assert.False(Stored(file));
            Assert.Empty(SerializeHelper<ExpenseDBClass>.loadElement("expensedb").lists);
        }

        // Exports the first list, answering the success message and the trial prompt of the main page it returns to.
        static string Export(Phone phone)
        {
            phone.Do("menu expenseList/selectorMain[0] export");
            phone.Answer("ok");
            phone.Answer("cancel");
            return phone.Do("tap signInButton1");
        }

        [Fact]
        public void ExportUploadsSheetAndPhotosToNewFolders()
        {
            var phone = TestPhone.Start(3);
            NewList(phone, "Trip one");
            Add(phone, "Taxi fare, 3.5$", 0, "12.5", true, "EUR");
            Add(phone, "Hotel", 1, "80");
            phone.Do("back");
            string screen = Export(phone);
            Assert.Contains("The expense list has been exported to SkyDrive.", screen);
            Assert.Contains("/MainPage.xaml", screen);

            // Each list is exported to TravelExpenses/<list name> under the folder given by
            // SKYDRIVE_FOLDER.
            string folder = Path.Combine(drive, "TravelExpenses", "Trip one");
            // The photo file name comes from the item name: "Taxi fare, 3.5$" gives
            // Taxi_fare_35.jpg, with spaces turned into underscores and the comma, dot and dollar
            // sign dropped.
            Assert.Equal(new[] { "Taxi_fare_35.jpg", "export.xlsx" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(folder, "Taxi_fare_35.jpg")));
            var book = new C1XLBook();
            using (var s = File.OpenRead(Path.Combine(folder, "export.xlsx"))) book.Load(s);
            XLSheet sheet = book.Sheets[0];
            // Reads columns 0–5 of a row as text, giving "" for a missing cell.
            string[] row(int r) => Enumerable.Range(0, 6).Select(c => sheet.GetCell(r, c) == null ? "" : sheet.GetCell(r, c).Text).ToArray();
            Assert.Equal(new[] { "Name", "Date", "Category", "Value", "Currency", "Document" }, row(0));
            Assert.Equal(Colors.Yellow, sheet[0, 5].Style.BackColor);
            Assert.Equal(new[] { "Taxi fare, 3.5$", List(0).items[0].date, "Transport", "12.5", "EUR", "Taxi_fare_35.jpg" }, row(1));
            // Hotel has no photo, so its Document cell is empty; the date and currency columns are
            // left out of this check.
            Assert.Equal(new[] { "Hotel", "Accommodation", "80", "" }, row(2).Where((v, i) => i != 1 && i != 4));
        }

        [Fact]
        public void ExportFindsExistingFoldersAndCreatesOnlyWhatIsMissing()
        {
            Directory.CreateDirectory(Path.Combine(drive, "TravelExpenses", "Other"));
            // Only a list folder under TravelExpenses counts; this one in the root must stay
            // unused.
            Directory.CreateDirectory(Path.Combine(drive, "Rome")); // named like the list, but in the root: not the list's folder
            var phone = TestPhone.Start(3);
            NewList(phone, "Rome");
            Add(phone, "Receipt #4", 0, "1", true);
            phone.Do("back");
            Assert.Contains("exported", Export(phone));
            phone.Do("select mainPivot 3");
            // The main pivot is moved to item 3 before the second export.
            Assert.Contains("exported", Export(phone)); // both folders exist now: found, files overwritten
            phone.Do("back"); // to the export page, still signed in: a tap signs out, the next signs in and exports again
            Assert.Contains("statusText TextBlock \"Sign in to SkyDrive", phone.Do("tap signInButton1"));
            phone.Answer("ok");
            phone.Answer("cancel");
            Assert.Contains("exported", phone.Do("tap signInButton1"));
            // After three exports TravelExpenses holds just the existing Other folder and one Rome
            // folder.
            Assert.Equal(new[] { "Other", "Rome" }, Directory.GetDirectories(Path.Combine(drive, "TravelExpenses")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new[] { "Rome", "TravelExpenses" }, Directory.GetDirectories(drive).Select(Path.GetFileName).OrderBy(f => f));
            // "Receipt #4" gives Receipt_N4.jpg: the "#" becomes N and the space an underscore.
            Assert.Equal(new[] { "Receipt_N4.jpg", "export.xlsx" }, Directory.GetFiles(Path.Combine(drive, "TravelExpenses", "Rome")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
        }

        [Fact]
        public void UploadChainSkipsItemsWithoutPhotoOrWithMissingFile()
        {
            var phone = TestPhone.Start(3);
            NewList(phone, "Rome");
            Add(phone, "A", 0, "1");
            Add(phone, "B", 0, "1", true);
            Add(phone, "C", 0, "1", true);
            Add(phone, "D", 0, "1");
            Add(phone, "E", 0, "1", true);
            // C's photo file is deleted from storage, so C has a photo path but no file.
            MyUnits.Utils.Helpers.deleteFile(List(0).items[2].photoURL);
            phone.Do("back");
            string screen = Export(phone);
            // The success message appears once, after the whole chain; only B and E are uploaded,
            // skipping A and D with no photo and C with its file gone.
            Assert.Single(screen.Split("exported to SkyDrive").Skip(1));
            Assert.Equal(new[] { "B.jpg", "E.jpg", "export.xlsx" }, Directory.GetFiles(Path.Combine(drive, "TravelExpenses", "Rome")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
        }
    }
}
