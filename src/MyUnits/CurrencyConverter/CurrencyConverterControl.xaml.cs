/*
 * Currency converter control. On load it builds a table of euro-to-currency entries and fills each
 * entry's rate from values cached in app settings. It then restores the last home and target
 * currencies and shows the conversion of the typed amount. After that it downloads the daily euro
 * reference-rate XML; the completion handler stores every rate under a "ccEUR"+code key, reads the
 * cache back into the entries and converts again. The home currency appears in fixed fields and
 * the target comes from a looping selector; both choices and the last feed date persist through
 * AppSettings, and the static convert methods read the shared GlobalVars.currencies so other pages
 * can convert too.
 */
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;
using MyUnits.UnitConverter;
using MyUnits.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using Voyager.Utils;
using System.IO;
using System.Windows.Resources;

namespace MyUnits.CurrencyConverter
{
    public partial class CurrencyConverterControl : UserControl
    {
        /// <summary>
        /// Daily euro reference-rate feed; its Cube elements carry a time attribute and
        /// currency/rate pairs, which webClient_DownloadStringCompleted reads.
        /// </summary>
        private string CURRENCY_PROVIDER = "http://www.ecb.int/stats/eurofxref/eurofxref-daily.xml";
        /// <summary>
        /// Date text from the feed's time attribute, or "Never" until a download has succeeded; it
        /// is shown after the ID53 label.
        /// </summary>
        private string lastTimeUpdate = "";

        public CurrencyConverterControl()
        {
            InitializeComponent();

            // Setup waits for Loaded because it writes to named elements and to the selector's
            // data source.
            this.Loaded += CurrencyConverterControl_Loaded;
        }

        private void CurrencyConverterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Every entry goes from euro to one currency with a placeholder factor of 1.0, which
            // updateCurrencyRates replaces. The first entry is euro to euro, and its factor stays
            // 1 because no ccEUREUR key is ever stored. Lookups match on toUnitShort, so each code
            // must be unique, and the first three characters of each code form its settings key.
            // An empty image name still produces a path that ends at the folder.
            currencies = new ObservableCollection<CurrencyConverter>();
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Europe", "EUR(€)", 1.0, "eu_flag.png", "eu_flag.png", "", "Euro.jpeg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "USA", "USD($)", 1.0, "eu_flag.png", "United_States_of_America.png", "", "usd-500.jpeg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Japan", "JPY($)", 1.0, "eu_flag.png", "", "", "yen.jpeg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Bulgaria", "BGN($)", 1.0, "eu_flag.png", "", "", "bulgaria-114.JPG"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Czech Republic", "CZK($)", 1.0, "eu_flag.png", "", "", "czech-17.JPG"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Denmark", "DKK($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "United Kingdom", "GBP($)", 1.0, "eu_flag.png", "", "", "Pound.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Hungary", "HUF($)", 1.0, "eu_flag.png", "", "", "Hungarian-Banknotes.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Lithuania", "LTL($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Latvia", "LVL($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Poland", "PLN($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Romania", "RON($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Sweden", "SEK($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Switzerland", "CHF($)", 1.0, "eu_flag.png", "", "", "Franken.jpeg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Norway", "NOK($)", 1.0, "eu_flag.png", "", "", "norwegian_banknotes_282096.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Croatia", "HRK($)", 1.0, "eu_flag.png", "", "", "Croatian-Banknotes.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Russia", "RUB($)", 1.0, "eu_flag.png", "", "", "russian-currency-2.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Turkey", "TRY($)", 1.0, "eu_flag.png", "", "", "turkish_lira.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Australia", "AUD($)", 1.0, "eu_flag.png", "", "","australian-currency-1.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Brazil", "BRL($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Canada", "CAD($)", 1.0, "eu_flag.png", "", "", "Canada.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "China", "CNY($)", 1.0, "eu_flag.png", "", "", "China_notes.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Hong-Kong", "HKD($)", 1.0, "eu_flag.png", "hong-kong-flag.png", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Indonesia", "IDR($)", 1.0, "eu_flag.png", "", "", "indonesia 2007_money_collection.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Israel", "ILS($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "India", "INR($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "South Korea", "KRW($)", 1.0, "eu_flag.png", "", "", "south_korea_money.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Mexico", "MXN($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Malaysia", "MYR($)", 1.0, "eu_flag.png", "", "", "malaysia-51.JPG"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "New Zealand", "NZD($)", 1.0, "eu_flag.png", "", "", "new-zealand-185.JPG"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Philippines", "PHP($)", 1.0, "eu_flag.png", "", "", ""));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Singapore", "SGD($)", 1.0, "eu_flag.png", "", "", "singapore-46.JPG"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "Thailand", "THB($)", 1.0, "eu_flag.png", "", "", "thai-money.jpg"));
            currencies.Add(new CurrencyConverter("Europe", "EUR(€)", "South Africa", "ZAR($)", 1.0, "eu_flag.png", "", "", "South_African_Money.jpg"));

            // Published before the rates load so the static convert methods can find the entries;
            // updateCurrencyRates publishes the same collection again.
            GlobalVars.currencies = currencies;

            // Cached rates are applied before the first conversion, so the display works offline
            // and before the download ends. On a first run with nothing cached, every rate is 1.
            updateCurrencyRates();

            // The globals survive between visits to the control, so settings are read only when
            // nothing is set yet. The fallbacks are USD as home and EUR as target.
            if (GlobalVars.currentCurrency == null)
            {                
                AppSettings.TryGetSetting<string>(GlobalVars.SETTINGS_LAST_HOME_CURRENCY, out GlobalVars.currentCurrency, "USD($)");
            }
            if (GlobalVars.currentToCurrency == null)
            {                
                AppSettings.TryGetSetting<string>(GlobalVars.SETTINGS_LAST_TO_CURRENCY, out GlobalVars.currentToCurrency, "EUR(€)");
            }

            AppSettings.TryGetSetting<string>(GlobalVars.SETTINGS_LAST_UPDATE_CURRENCY, out lastTimeUpdate, "Never");
            lastUpdateText.Text = App.rm.GetString("ID53") + " " + lastTimeUpdate;

            ListLoopingDataSource<CurrencyConverter> ds =
                new ListLoopingDataSource<CurrencyConverter>() { Comparer = new CurrencyConverterComparer() };
            ds.Items = currencies;
            // First() throws if the remembered target code is not one of the entries' toUnitShort
            // values.
            ds.SelectedItem = currencies.Where(c => c.toUnitShort == GlobalVars.currentToCurrency).First();
            ds.SelectionChanged += ds_SelectionChanged;
            toSelector.DataSource = ds;

            // Starts with an amount of 1; setCurentCurrency and setSelection below fill in the
            // units and then convert it.
            inputText.Text = (1).ToString();

            setCurentCurrency(GlobalVars.currentCurrency);
            setSelection();

            // Fetched on every load. The progress bar shown below is hidden again by the
            // completion handler, whether parsing succeeds or fails.
            var webClient = new WebClient();
            webClient.DownloadStringAsync(new Uri(CURRENCY_PROVIDER));
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);

            performanceProgressBar1.Visibility = Visibility.Visible;
        }

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed or was cancelled, so network
                // errors reach the catch below along with parse errors. The cached rates then stay
                // in use.
                XmlReader reader = XmlReader.Create(new StringReader(e.Result));
                XDocument xmlDoc = XDocument.Load(reader);

                string time = "";
                // Walks all elements and matches on the local name only, so the namespaces on the
                // feed's elements do not matter. One Cube carries the date; the innermost ones
                // carry a currency and a rate.
                foreach (var a in xmlDoc.Descendants())
                {
                    if (a.Name.LocalName == "Cube")
                    {
                        if (a.Attribute("time") != null)
                        {
                            time = a.Attribute("time").Value;
                        }
                        if (a.Attribute("currency") != null)
                        {
                            // Example: currency "USD" with rate "1.1" is stored as ccEURUSD = 1.1,
                            // the same key updateCurrencyRates builds for the EUR(€)→USD($) entry.
                            // InvariantCulture reads the dot as a decimal point even on phones
                            // whose culture uses a comma. A Cube with a currency but no rate
                            // throws here and stops the remaining rates; the rates already stored
                            // are kept.
                            string key = "ccEUR" + a.Attribute("currency").Value;
                            double val = Double.Parse(a.Attribute("rate").Value, CultureInfo.InvariantCulture);
                            AppSettings.StoreSetting(key, val);
                        }
                    }
                }

                // The saved date changes only when the feed provided one.
                if (time != "")
                {
                    this.lastTimeUpdate = time;                    
                    AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_UPDATE_CURRENCY, lastTimeUpdate);
                    lastUpdateText.Text = App.rm.GetString("ID53") + " " + lastTimeUpdate;
                }

                // Reads the values just stored back into the entries before converting, because
                // convert takes its factors from the entries and not from settings.
                updateCurrencyRates();

                _convert();
            }
            catch (Exception ex)
            {
                D.e(ex);
            }

            performanceProgressBar1.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Copies each cached factor into the entry's k. The key is "cc" plus the first three
        /// characters of the from and to codes, e.g. EUR(€) and JPY($) give ccEURJPY. A missing key
        /// yields 1, which is why euro-to-euro and never-downloaded currencies convert one to one.
        /// </summary>
        private void updateCurrencyRates()
        {
            foreach (CurrencyConverter c in currencies)
            {
                string key = "cc" + c.fromUnitShort.Substring(0, 3) + c.toUnitShort.Substring(0, 3);
                double k;
                AppSettings.TryGetSetting<double>(key, out k, 1);
                c.k = k;
            }

            GlobalVars.currencies = currencies;
        }

        void ds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setSelection();
        }

        /// <summary>
        /// Sets, persists and displays the home (source) currency. The entry is found by its to
        /// side because each entry's to fields describe the non-euro currency; First() throws for
        /// an unknown code.
        /// </summary>
        private void setCurentCurrency(string newCurr)
        {            
            GlobalVars.currentCurrency = newCurr;
            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_HOME_CURRENCY, GlobalVars.currentCurrency);

            CurrencyConverter c = currencies.Where(x => x.toUnitShort == GlobalVars.currentCurrency).First();
            fromUnitShortText.Text = c.toUnitShort;
            fromUnitText.Text = c.toUnit;
            inputUntiShort.Text = c.toUnitShort;
            fromImg.Source = new BitmapImage(new Uri("/Images/Currency/" + c.picToURL, UriKind.Relative));
            fromCountryFlagImg.Source = new BitmapImage(new Uri("/Images/Flags/" + c.flagToURL, UriKind.Relative));
        }

        /// <summary>
        /// Takes the selector's current entry as the target, persists it and refreshes the output
        /// unit and picture before converting. When isInverseDirection is set, the unit label shows
        /// the entry's from side (euro) instead.
        /// </summary>
        private void setSelection()
        {
            CurrencyConverter selectedItem = toSelector.DataSource.SelectedItem as CurrencyConverter;
            GlobalVars.currentToCurrency = selectedItem.toUnitShort;
            AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_TO_CURRENCY, GlobalVars.currentToCurrency);
            if (isInverseDirection)
            {
                outputUntiShort.Text = selectedItem.fromUnitShort;
            }
            else
            {
                outputUntiShort.Text = selectedItem.toUnitShort;
            }
            toImg.Source = new BitmapImage(new Uri("/Images/Currency/" + selectedItem.picToURL, UriKind.Relative));


            GlobalVars.currentToCurrency = selectedItem.toUnitShort;

            _convert();
        }

        private bool isInverseDirection = false;

        private ObservableCollection<CurrencyConverter> currencies;

        public void setInputValue(string text)
        {
            inputText.Text = text;
        }

        private void inputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _convert();
        }

        /// <summary>
        /// Swaps home and target. The selected target becomes home, and the former home entry
        /// becomes the selector's item; that entry is captured before setCurentCurrency changes
        /// GlobalVars.currentCurrency.
        /// </summary>
        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            CurrencyConverter selectedItem = toSelector.DataSource.SelectedItem as CurrencyConverter;
            CurrencyConverter old = currencies.Where(c => c.toUnitShort == GlobalVars.currentCurrency).First();
            setCurentCurrency(selectedItem.toUnitShort);
            toSelector.DataSource.SelectedItem = old;
        }

        /// <summary>
        /// Converts val, given in the source currency, through euro to the target currency:
        /// ConvertBack with the source entry, then Convert with the target entry. First() throws if
        /// either code is missing from GlobalVars.currencies.
        /// </summary>
        public static double convert(double val, string target, string source)
        {
            // Arguments run target first, then source: c1 is the target entry and c2 the source
            // entry.
            SimpleConverter c1 = GlobalVars.currencies.Where(c => c.toUnitShort == target).First();
            SimpleConverter c2 = GlobalVars.currencies.Where(c => c.toUnitShort == source).First();

            double ret = 0.0;

            
            if (target != "EUR(€)")
            {
                if (c1.toUnitShort == "EUR(€)") //target is EUR
                {
                    ret = (double)c2.ConvertBack(val, null, null, null);
                }
                else
                {
                    ret = (double)c2.ConvertBack(val, null, null, null);
                    ret = (double)c1.Convert(ret, null, null, null);
                }
            }
            else
            {
                // For a euro target, c1 is the euro-to-euro entry, whose factor is 1.
                ret = (double)c2.ConvertBack(val, null, null, null);
                ret = (double)c1.Convert(ret, null, null, null);
            }
            return ret;
        }

        //Convert default.
        public static double convert(double val)
        {            
            // Converts from the home currency to the selected target currency, both read from
            // GlobalVars.
            return convert(val, GlobalVars.currentToCurrency, GlobalVars.currentCurrency);
        }

        private void _convert()
        {
            try
            {
                // double.Parse uses the current culture. Empty or non-numeric input throws and is
                // ignored, which leaves the previous output. "F" formats with the culture's
                // default number of decimals.
                outputText.Text = convert(double.Parse(inputText.Text)).ToString("F");
            }
            catch (Exception)
            {

            }
        }

        private void inputText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the whole amount lets a new value replace it in one go.
            inputText.SelectAll();
        }
    }
}
