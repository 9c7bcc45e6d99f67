using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Emulator;
using Microsoft.Phone.Shell;
using MyUnits.CurrencyConverter;
using MyUnits.UnitConverter;
using Xunit;

namespace MyUnits.Tests
{
    // The unit converter, the currency converter with downloaded rates, the calculator, tax and tip.
    public class ConverterTests
    {
        /// <summary>
        /// Set by Start; every test calls Start or StartCurrency before using it.
        /// </summary>
        Phone phone;

        // A first run of the app (empty store, no currency chosen yet in this process) on the given pivot.
        void Start(int pivot)
        {
            WebStandIn.Start();
            // These statics live for the whole process, so clearing them keeps a currency chosen
            // in an earlier test from carrying over.
            GlobalVars.currentCurrency = GlobalVars.currentToCurrency = null;
            phone = TestPhone.Start(pivot);
        }

        static object Setting(string key) { return IsolatedStorageSettings.ApplicationSettings[key]; }

        /// <summary>
        /// The "F" format gives two decimals in the current culture; 1.6764 gives "1.68" under the
        /// invariant culture.
        /// </summary>
        static string F(double v) { return v.ToString("F"); }

        // Opens the currency pivot and lets the device run until the rates have come in.
        void StartCurrency()
        {
            Start(5);
            // Waits at most 240 one-second steps and stops as soon as the label no longer ends in
            // "Never"; if no rates arrive, the later asserts fail.
            for (int i = 0; i < 240 && phone.Text("lastUpdateText").EndsWith("Never"); i++) phone.Do("wait 1");
        }

        // Taps calculator keys (separated by spaces) and returns what the taps printed.
        string Keys(string keys)
        {
            // Each key is quoted so labels such as "+/-" and "." are tapped as text; the outputs
            // are joined so markers such as "[vibrate]" can be searched for.
            return string.Concat(keys.Split(' ').Select(k => phone.Do("tap \"" + k + "\"")));
        }

        /// <summary>
        /// The texts of the main page's app bar buttons, space-separated, in button order.
        /// </summary>
        string Bar() { return string.Join(" ", ((MainPage)phone.Frame.Content).ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(b => b.Text)); }

        [Fact]
        public void UnitConverterConvertsBothWaysIncludingFeetAndInches()
        {
            Start(4);
            phone.Do("select fromSelector 1");
            Assert.Equal("Length", phone.Text("unitPivot/headerText"));
            Assert.Equal("Foot and inch", phone.Text("unitPivot/toUnitText"));
            // 1.8288 m is exactly 6 feet and 0 inches.
            phone.Do("type inputText 1.8288");
            Assert.Equal("6", phone.Text("unitPivot/outputText"));
            Assert.Equal(F(0), phone.Text("unitPivot/outputText2"));

            phone.Do("tap dirImage");
            Assert.Equal("ft", phone.Text("unitPivot/inputUntiShort"));
            // 5 ft 6 in is 66 in, and 66 * 0.0254 = 1.6764 m.
            phone.Do("type inputText 5");
            phone.Do("type inputText2 6");
            Assert.Equal(F(5), phone.Text("unitPivot/inputText"));
            Assert.Equal(F(1.6764), phone.Text("unitPivot/outputText"));

            phone.Do("select fromSelector 8");
            Assert.Equal("Temperature", phone.Text("unitPivot/headerText"));
            // 212 degrees on the temperature page converts to 100.
            phone.Do("type inputText 212");
            Assert.Equal(F(100), phone.Text("unitPivot/outputText"));
            phone.Do("tap dirImage");
            Assert.Equal(F(212), phone.Text("unitPivot/outputText"));
        }

        [Fact]
        public void CurrencyConverterUsesDownloadedRates()
        {
            StartCurrency();
            Assert.Equal("Last update: " + DateTime.Today.ToString("yyyy-MM-dd"), phone.Text("lastUpdateText"));
            // Reads the rate feed itself and requires every currency rate in it to equal the
            // stored "ccEUR" + code setting.
            var feed = XDocument.Parse(new HttpClient().GetStringAsync("http://www.ecb.int/stats/eurofxref/eurofxref-daily.xml").Result);
            var rates = feed.Descendants().Where(e => e.Attribute("currency") != null).ToList();
            Assert.NotEmpty(rates);
            foreach (var e in rates)
                Assert.Equal(double.Parse(e.Attribute("rate").Value, CultureInfo.InvariantCulture), Setting("ccEUR" + e.Attribute("currency").Value));
            double usd = (double)Setting("ccEURUSD"), gbp = (double)Setting("ccEURGBP");
            phone.Do("type currencyConverter/inputText 100");
            // With the starting currencies, 100 entered gives 100 divided by the stored EUR to USD
            // rate.
            Assert.Equal(F(100 / usd), phone.Text("currencyConverter/outputText"));

            phone.Do("select toSelector 6");
            Assert.Equal("GBP(£)", Setting("last_to_curr"));
            Assert.Equal(F(100 / usd * gbp), phone.Text("currencyConverter/outputText"));

            // Tapping the from-unit swaps the pair: GBP becomes home, USD the target, and both
            // choices are saved.
            phone.Do("tap fromUnitShortText");
            Assert.Equal("GBP(£)", phone.Text("fromUnitShortText"));
            Assert.Equal("GBP(£)", Setting("last_home_curr"));
            Assert.Equal("USD($)", Setting("last_to_curr"));
            Assert.Equal(F(100 / gbp * usd), phone.Text("currencyConverter/outputText"));
        }

        [Fact]
        public void CalculatorShowsResultInTargetAndHandsItToConverter()
        {
            StartCurrency();
            Assert.Equal("calculator close", Bar());
            phone.Do("appbar calculator");
            Assert.Equal("converter", Bar());
            // 2 + 3 * 4 gives 20, so the keys are evaluated left to right, (2 + 3) * 4, without
            // operator precedence.
            Keys("2 + 3 * 4 =");
            Assert.EndsWith("=" + F(20), phone.Text("toText"));
            Assert.Equal("=" + F(CurrencyConverterControl.convert(20, "EUR(€)", "USD($)")), phone.Text("fromText"));
            // Two operators in a row are refused with a vibration.
            Assert.Contains("[vibrate]", Keys("+ +"));

            phone.Do("appbar converter");
            Assert.Equal("calculator close", Bar());
            // Going back to the converter puts the calculator result 20 into its input.
            Assert.Equal(F(20), phone.Text("currencyConverter/inputText"));
            phone.Do("appbar calculator");
            Assert.Equal("converter", Bar());
        }

        [Fact]
        public void TaxTipPageStepsTypesSwapsAndSaves()
        {
            StartCurrency();
            phone.Do("appbar calculator");
            phone.Do("tap \"%\"");
            Assert.Equal("7.5", phone.Text("taxtText"));
            phone.Do("tap \"+\"");
            // The [1] suffix taps the second button with that label, the tip's "+" rather than the
            // tax's.
            phone.Do("tap \"+\"[1]");
            Assert.Equal("9", phone.Text("taxtText"));
            Assert.Equal("17.5", phone.Text("tipText"));
            phone.Do("tap \"-\"[1]");
            phone.Do("tap \"-\"[1]");
            Assert.Equal("10", phone.Text("tipText"));
            phone.Do("type tipText 12");
            phone.Do("tap \"<>\"");
            Assert.Equal("EUR(€)", phone.Text("fromUnitShortText"));
            // Tax 9, tip 12 and the swapped currencies are only saved once ok is pressed.
            phone.Do("appbar ok");

            Assert.Equal(9.0, Setting("last_tax"));
            Assert.Equal(12.0, Setting("last_tip"));
            Assert.Equal("EUR(€)", Setting("last_home_curr"));
            Assert.Equal("USD($)", Setting("last_to_curr"));
            Keys("1 0 0 Tax Tip =");
            // 100 with tax 9% gives 109, and the 12% tip on top gives 100 * 1.09 * 1.12 = 122.08.
            Assert.Equal(F(109) + " +Tip 12% =" + F(100 * 1.09 * 1.12), phone.Text("toText"));
        }

        [Fact]
        public void EachConverterGoesBothWays()
        {
            // Every single-value converter must give 37.5 back after Convert then ConvertBack, to
            // nine decimals.
            foreach (SimpleConverter c in ConvertersLibrary.libraries.Where(c => !c.isDoubleConverter))
                Assert.Equal(37.5, (double)c.ConvertBack(c.Convert(37.5, null, null, null), null, null, null), 9);
            var km = ConvertersLibrary.libraries.First(c => c.fromUnitShort == "km" && c.toUnitShort == "mi");
            Assert.Equal(1.0, (double)km.Convert(1.609344, null, null, null), 9);

            // Exactly one converter returns two values, whole feet and the remaining inches.
            var ftin = ConvertersLibrary.libraries.Single(c => c.isDoubleConverter);
            // 0.3047 m is just under one foot, yet converts to 1 foot and 0.0 inches.
            var r = (object[])ftin.Convert(0.3047, null, null, null);
            Assert.Equal(new object[] { 1, 0.0 }, r);
            // 1 m is 39.37 in, that is 3 feet and 3.37 inches.
            r = (object[])ftin.Convert(1.0, null, null, null);
            Assert.Equal(3, r[0]);
            Assert.Equal(3.37, (double)r[1], 9);
        }

        [Fact]
        public void CalculatorEvaluatesChainsTaxTipAndRejectsBadKeys()
        {
            StartCurrency();
            phone.Do("appbar calculator");
            // Left to right, 8 / 2 = 4, * 3 = 12, - 10 = 2.
            Keys("8 / 2 * 3 - 1 0 =");
            Assert.EndsWith("=" + F(2), phone.Text("toText"));
            Keys("C 8 =");
            // A result of 8 can be continued: + 3 = gives 11 with no refused key.
            Assert.DoesNotContain("[vibrate]", Keys("+ 3 ="));
            Assert.EndsWith("=" + F(11), phone.Text("toText"));
            Keys(". 5 =");
            Assert.EndsWith("=" + F(0.5), phone.Text("toText"));
            Keys("C 5 +/- . 5 =");
            Assert.EndsWith("=" + F(-5.5), phone.Text("toText"));
            // A lone point counts as 0, so "C . =" gives 0 and "2 + . =" gives 2.
            Keys("C . =");
            Assert.EndsWith("=" + F(0), phone.Text("toText"));
            Keys("C 2 + . =");
            Assert.EndsWith("=" + F(2), phone.Text("toText"));
            // del after Tax removes the tax step and leaves "1".
            Keys("C 1 Tax del");
            Assert.Equal("1", phone.Text("toText"));
            // A digit after Tax, = right after C and a second decimal point are each refused with
            // a vibration.
            Assert.Contains("[vibrate]", Keys("Tax 7"));
            Assert.Contains("[vibrate]", Keys("C ="));
            Assert.Contains("[vibrate]", Keys("C 2 . ."));
        }
    }
}
