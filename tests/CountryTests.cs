/*
 * Tests that start the app with TestPhone and check the info pivot's country list together with
 * the list stored under "countriesdb" through SerializeHelper. That list mixes "header" entries,
 * which carry only a Continent, with "item" entries, which carry a Name, so lookups filter on
 * ItemType. Dialog replies are queued with Answer before the command that raises the dialog.
 * Covered are seeding and reloading, the read-only view page, adding, editing and deleting, and
 * the sort and time-zone helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DorbeTro;
using Emulator;
using MyUnits.Info;
using MyUnits.Utils;
using Xunit;

namespace MyUnits.Tests
{
    // The countries on the info pivot and CountryViewPage, driven through the device.
    public class CountryTests
    {
        /// <summary>
        /// The ItemsSource of InfoListBox, cast to List&lt;Country&gt;, so its indexes are the rows
        /// of the shown list.
        /// </summary>
        static List<Country> Shown(Phone phone) { return (List<Country>)((ListBox)phone.Find("InfoListBox")).ItemsSource; }
        static List<Country> Stored() { return SerializeHelper<List<Country>>.loadElement("countriesdb"); }
        /// <summary>
        /// Row index of the named country item, skipping headers, or -1 when it is absent; tests
        /// use it as a row for the select and menu commands.
        /// </summary>
        static int IndexOf(Phone phone, string name) { return Shown(phone).FindIndex(c => c.Name == name && c.ItemType == "item"); }

        [Fact]
        public void FirstStartSeedsCountriesByContinentAndLaterStartsReadTheSavedList()
        {
            var phone = TestPhone.Start();
            var list = Shown(phone);
            // A first start shows 23 countries under seven continent headers, in this order.
            Assert.Equal(23, list.Count(c => c.ItemType == "item"));
            Assert.Equal(new[] { "Europe", "Asia", "North America", "Oceania", "South America", "Africa", "Caribbean" },
                list.Where(c => c.ItemType == "header").Select(c => c.Continent));
            // Skip(1) passes the Europe header and TakeWhile stops at the next header, giving
            // Europe's countries in name order.
            Assert.Equal(new[] { "Czech Republic", "France", "Germany", "Russia", "Switzerland", "United Kingdom" },
                list.Skip(1).TakeWhile(c => c.ItemType == "item").Select(c => c.Name));
            // Headers are stored as well, so both lists have the same count.
            Assert.Equal(list.Count, Stored().Count);

            SerializeHelper<List<Country>>.saveElement(new List<Country> { new Country { Name = "Atlantis", Continent = "Oceania", ItemType = "item" } }, "countriesdb");
            // reset: false keeps the saved store; its one country comes back with a rebuilt
            // Oceania header.
            phone = TestPhone.Start(reset: false);
            Assert.Equal(new[] { "header Oceania", "item Atlantis" }, Shown(phone).Select(c => c.ItemType + " " + (c.Name ?? c.Continent)));
        }

        [Fact]
        public void SelectedCountryShowsReadOnlyWithTickingTimeStarsAndLaunchers()
        {
            var phone = TestPhone.Start();
            string screen = phone.Do("select InfoListBox " + IndexOf(phone, "India"));
            Assert.Contains("/Pages/CountryViewPage.xaml", screen);
            Assert.Equal("New Delhi", phone.Text("capitalBox"));
            // Typing into the capital on the view page is refused because the box is read-only.
            Assert.Contains("! read-only", phone.Do("type capitalBox Delhi"));
            Assert.Contains("does not take touch", phone.Do("select ContinentList 0"));

            phone.Do("wait 1");
            DateTime india = DateTime.UtcNow.AddHours(5.5);
            // India is UTC+5:30; the previous minute is also accepted because the shown time may
            // have been set before now was read.
            Assert.Contains(phone.Text("CurrentTime"), new[] { india.AddMinutes(-1).ToString("HH:mm"), india.ToString("HH:mm") });

            var stars = (StarRatingControl)phone.Find("starRatingControl_HumanDevelIndex");
            double rating = stars.Rating;
            Assert.True(rating > 0);
            // A tap on a star is refused and leaves the rating as it was.
            Assert.Contains("does not take touch", phone.Do("tap starRatingControl_HumanDevelIndex/Star5"));
            Assert.Equal(rating, stars.Rating);

            Assert.Contains("[launch] Maps: 28.6", phone.Do("tap coordBox"));
            Assert.Contains("[launch] Browser: https://en.wikipedia.org/wiki/India", phone.Do("tap externalLinkBox"));

            // The box is kept before going back; after clearing it and waiting two seconds it
            // stays empty, so nothing updates it any more.
            var time = (TextBox)phone.Find("CurrentTime");
            phone.Do("back");
            time.Text = "";
            phone.Do("wait 2");
            Assert.Equal("", time.Text); // the page left: its clock stopped
        }

        [Fact]
        public void AddedCountryGoesUnderItsContinentAndIsStored()
        {
            var phone = TestPhone.Start();
            // The queued answer fills the name prompt raised by "appbar add".
            phone.Answer("Atlantis");
            Assert.Contains("[save] [cancel]", phone.Do("appbar add"));
            Assert.Equal("Atlantis", phone.Text("nameBox"));
            // Index 3 of the continent list is Oceania, as the header check below shows.
            phone.Do("select ContinentList 3");
            phone.Do("type capitalBox Poseidonia");
            phone.Answer("ok");
            phone.Do("appbar save");

            var list = Shown(phone);
            int i = IndexOf(phone, "Atlantis");
            // The entry just above the new country is the Oceania header.
            Assert.Equal("header Oceania", list[i - 1].ItemType + " " + list[i - 1].Continent);
            Assert.Equal("Poseidonia", Stored().Single(c => c.Name == "Atlantis").Capital);
        }

        [Fact]
        public void CountryIsEditedAndDeletedFromTheMenuAndThePage()
        {
            var phone = TestPhone.Start();
            phone.Do("menu InfoListBox[" + IndexOf(phone, "Japan") + "] edit");
            phone.Do("type capitalBox Kyoto");
            phone.Answer("ok");
            phone.Do("appbar save");
            Assert.Equal("Kyoto", Stored().Single(c => c.Name == "Japan").Capital);

            // With cancel queued, the menu delete is dropped and Japan stays in the list.
            phone.Answer("cancel");
            phone.Do("menu InfoListBox[" + IndexOf(phone, "Japan") + "] delete");
            Assert.True(IndexOf(phone, "Japan") > 0);
            phone.Answer("ok");
            phone.Do("menu InfoListBox[" + IndexOf(phone, "Japan") + "] delete");
            Assert.Equal(-1, IndexOf(phone, "Japan"));
            Assert.DoesNotContain(Stored(), c => c.Name == "Japan");

            phone.Do("select InfoListBox " + IndexOf(phone, "France"));
            // Two confirmations are queued for deleting from the view page; the current country is
            // then cleared and the following wait reports no errors.
            phone.Answer("ok"); phone.Answer("ok");
            Assert.Contains("Data deleted.", phone.Do("appbar delete"));
            Assert.Null(GlobalVars.currentCountry);
            Assert.DoesNotContain("!", phone.Do("wait 2"));
            Assert.Equal(-1, IndexOf(phone, "France"));
            Assert.DoesNotContain(Stored(), c => c.Name == "France");
        }

        [Fact]
        public void LoadingSortsByContinentWeightAndRebuildsHeaders()
        {
            // Weights are strings: Europe "1", Caribbean "7", and a continent not in the list such
            // as Antarctica "8", so it sorts last.
            Assert.Equal("1", StorageHelper.ContinentWeight("Europe"));
            Assert.Equal("7", StorageHelper.ContinentWeight("Caribbean"));
            Assert.Equal("8", StorageHelper.ContinentWeight("Antarctica"));
            TestPhone.Start();
            SerializeHelper<List<Country>>.saveElement(new List<Country> {
                new Country { ItemType = "header", Continent = "Europe" },
                new Country { ItemType = "item", Name = "Zed", Continent = "Antarctica" },
                new Country { ItemType = "item", Name = "Bern", Continent = "Europe" },
                new Country { ItemType = "header", Continent = "Europe" },
                new Country { ItemType = "item", Name = "Aa", Continent = "Asia" },
                new Country { ItemType = "item", Name = "Andorra", Continent = "Europe" } }, "countriesdb");
            // Loading drops the stored headers, sorts by continent weight and then by name, and
            // puts one header above each continent's first country.
            StorageHelper.loadCountries();
            Assert.Equal(new[] { "header Europe", "item Andorra", "item Bern", "header Asia", "item Aa", "header Antarctica", "item Zed" },
                GlobalVars.countryList.Select(c => c.ItemType + " " + (c.Name ?? c.Continent)));

            // An empty stored list loads as an empty list, with no headers.
            SerializeHelper<List<Country>>.saveElement(new List<Country>(), "countriesdb");
            StorageHelper.loadCountries();
            Assert.Empty(GlobalVars.countryList);
        }

        [Fact]
        public void SeedRewritesGmtZonesAndReadsThePurchaseColumn()
        {
            TestPhone.Start();
            var india = GlobalVars.countryList.Single(c => c.Name == "India");
            var france = GlobalVars.countryList.Single(c => c.Name == "France");
            // The seed rewrites GMT zones as UTC offsets, such as "UTC+5:30" for India.
            Assert.Equal("UTC+5:30", india.TimeZone);
            Assert.Equal("UTC+1", france.TimeZone);
            Assert.True(india.ComesAfterPurchase);   // column 0 is "0"
            Assert.False(france.ComesAfterPurchase); // column 0 is "1": free

            // getTimeDelta reads hours and optional minutes after UTC, with the sign; "GMT", a
            // missing zone and a null country all give zero.
            Assert.Equal(new TimeSpan(5, 30, 0), Helpers.getTimeDelta(india));
            Assert.Equal(TimeSpan.FromHours(-3), Helpers.getTimeDelta(new Country { TimeZone = "UTC-3" }));
            Assert.Equal(TimeSpan.Zero, Helpers.getTimeDelta(new Country { TimeZone = "GMT" }));
            Assert.Equal(TimeSpan.Zero, Helpers.getTimeDelta(new Country()));
            Assert.Equal(TimeSpan.Zero, Helpers.getTimeDelta(null));
        }
    }
}
