/*
 * Exercises the pack and to-do screens by starting the app in the emulated phone, sending text
 * commands through Phone.Do and asserting on the screen text each command returns. Each test opens
 * pivot 1 on a new store, and restarting with reset false checks what was saved. Addresses are
 * built by appending an index and child name to Lists or Items.
 */
using System.Linq;
using Emulator;
using Xunit;

namespace MyUnits.Tests
{
    // The pack and to-do lists, driven through the device.
    public class ListTests
    {
        /// <summary>
        /// Lists is the list selector on the pack pivot; Items drops the packList prefix and is
        /// used once another page is open, as in Items + "[1]/check".
        /// </summary>
        const string Lists = "packList/groupListViewer/selectorMain", Items = "groupListViewer/selectorMain";

        [Fact]
        public void Browse_FirstStartSeedsBothStoresWithTwoStarterLists()
        {
            var phone = TestPhone.Start(1);
            // Counts in brackets read ticked/total, so each starter list holds 10 pack items and 8
            // to-do items; "Business (1)" is a category heading with one list.
            string pack = phone.Do("show"), todo = phone.Do("select mainPivot 2");
            Assert.Contains("[0] \"Business (1)\"", pack);
            Assert.Contains("[1] \"Business trip (0/10)\"", pack);
            Assert.Contains("[3] \"Holiday (0/10)\"", pack);
            Assert.Contains("[1] \"Business trip (0/8)\"", todo);
            Assert.Contains("[3] \"Holiday (0/8)\"", todo);
        }

        [Fact]
        public void NewList_CopiesTheTickedListsItemsUntickedAndOpensItInEditMode()
        {
            var phone = TestPhone.Start(1);
            // Ticking Passport and saving first shows that the copy made below starts unticked.
            phone.Do("select " + Lists + " 1");
            phone.Do("check " + Items + "[1]/check");
            phone.Do("appbar save");
            phone.Do("appbar add");
            phone.Do("type nameBox Ski trip");
            // Category 1 files the new list under Leisure, which then counts two lists; the tick
            // after it picks Business trip as the list whose 10 items are copied.
            phone.Do("select CategoryList 1");
            phone.Do("check " + Items + "[1]/check");
            string edit = phone.Do("appbar save");
            Assert.Contains("PageTitle TextBlock \"edit list\"", edit);
            Assert.Contains("check=[ ] itemName=\"Passport\"", edit);
            string main = phone.Do("back");
            Assert.Contains("\"Leisure (2)\"", main);
            Assert.Contains("[4] \"Ski trip (0/10)\"", main);
        }

        [Fact]
        public void Tick_UpdateSavesAndBackDiscards()
        {
            var phone = TestPhone.Start(1);
            phone.Do("select " + Lists + " 1");
            Assert.Contains("[0] \"Documents (1/2)\"", phone.Do("check " + Items + "[1]/check"));
            // Tapping an item's name ticks it as the checkbox does.
            Assert.Contains("[0] \"Documents (2/2)\"", phone.Do("tap " + Items + "[2]/itemName"));
            Assert.Contains("\"Business trip (2/10)\"", phone.Do("appbar save"));
            // Ticks made in Holiday are thrown away by back, so it stays at 0/10.
            phone.Do("select " + Lists + " 3");
            phone.Do("check " + Items + "[1]/check");
            Assert.Contains("\"Holiday (0/10)\"", phone.Do("back"));
            // A restart on the kept store proves the saved ticks were written out.
            phone = TestPhone.Start(1, false);
            Assert.Contains("\"Business trip (2/10)\"", phone.Do("show"));
            Assert.Contains("[1] check=[x] itemName=\"Passport\"", phone.Do("select " + Lists + " 1"));
        }

        [Fact]
        public void Edit_RemovesItemsAddsFromTheCatalogueAndAddsACatalogueItem()
        {
            var phone = TestPhone.Start(1);
            // In edit mode a tick marks items for the delete button, and add opens the catalogue,
            // where ticking item 3 adds Visa on save.
            phone.Do("menu " + Lists + "[1] edit");
            phone.Do("check " + Items + "[1]/check");
            Assert.DoesNotContain("Passport", phone.Do("appbar delete"));
            Assert.Contains("PageTitle TextBlock \"catalog\"", phone.Do("appbar add"));
            phone.Do("check " + Items + "[3]/check");
            Assert.Contains("\"Visa\"", phone.Do("appbar save"));
            // new creates a catalogue item that comes back ticked in the catalogue and unticked in
            // the list, taking the total to 11.
            phone.Do("appbar add");
            phone.Do("appbar new");
            phone.Do("type nameBox Umbrella");
            phone.Do("select CategoryList 1");
            Assert.Contains("check=[x] itemName=\"Umbrella\"", phone.Do("appbar ok"));
            Assert.Contains("check=[ ] itemName=\"Umbrella\"", phone.Do("appbar save"));
            Assert.Contains("\"Business trip (0/11)\"", phone.Do("back"));
            Assert.Contains("Umbrella", TestPhone.Start(1, false).Do("select " + Lists + " 1"));
        }

        [Fact]
        public void Delete_RemovesTheListAfterConfirmation()
        {
            var phone = TestPhone.Start(1);
            // Answer sets the reply to the next confirmation before the command that raises it.
            phone.Answer("cancel");
            Assert.Contains("Business trip", phone.Do("menu " + Lists + "[1] delete"));
            phone.Answer("ok");
            Assert.DoesNotContain("Business trip", phone.Do("menu " + Lists + "[1] delete"));
            Assert.DoesNotContain("Business trip", TestPhone.Start(1, false).Do("show"));
        }

        [Theory]
        [InlineData("de-DE", "Reisepass")]
        [InlineData("fr-FR", "Passport")]
        public void Seed_ReadsTheColumnOfThePhonesLanguage(string culture, string first)
        {
            // fr-FR gives the same first item as en-US, while de-DE reads the German names.
            var phone = TestPhone.Start(1, culture: culture);
            Assert.Contains("[1] check=[ ] itemName=\"" + first + "\"", phone.Do("select " + Lists + " 1"));
        }

        [Fact]
        public void Seed_StarterListsTakeEveryThirdItemOfTheCatalogue()
        {
            TestPhone.Start(1);
            // Starter list k of each store must equal the catalogue entries whose index i gives i
            // % 3 == k, in order: list 0 takes entries 0, 3, 6 and so on, list 1 takes 1, 4, 7.
            foreach (var db in new[] { GlobalVars.packDB, GlobalVars.todoDB })
                for (int k = 0; k < 2; k++)
                    Assert.Equal(db.librarry.Where((x, i) => i % 3 == k).Select(x => x.category + "/" + x.name),
                        db.lists[k].items.Select(x => x.category + "/" + x.name));
        }

        [Fact]
        public void Catalogue_TickInOneListLeavesTheStarterListsAlone()
        {
            // Ticking a catalogue item while editing Holiday grows Holiday to 11 while Business
            // trip stays at 10.
            var phone = TestPhone.Start(1);
            phone.Do("menu " + Lists + "[3] edit");
            phone.Do("appbar add");
            phone.Do("check " + Items + "[1]/check");
            phone.Do("appbar save");
            string main = phone.Do("back");
            Assert.Contains("\"Business trip (0/10)\"", main);
            Assert.Contains("\"Holiday (0/11)\"", main);
        }
    }
}
