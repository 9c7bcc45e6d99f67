/*
 * Lets the user look up a weather forecast by town: typing in the search box starts a town search
 * two seconds after the last change, and the found towns appear as hints. Picking a hint fills the
 * box, records that town's id and asks for the forecast, which the button also asks for, by id or
 * by typed name. The forecast callback copies the result into weather, converts its four
 * temperatures to the unit chosen in GlobalVars.isWeatherCelsium and shows it. updateWeatherList
 * converts the shown values again when that setting is switched. Service callbacks change the list
 * controls only through the Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using Microsoft.Phone.UserData;
using System.Windows.Resources;
using LocationManager.Utils;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Device.Location;
namespace MyUnits.Weather {
    public partial class WeatherControl : UserControl {
        /// <summary>
        /// Text seen at the last TextChanged; a change is acted on only when the box text differs
        /// from it, and the timer searches for this text.
        /// </summary>
        private string prevText = "";
        /// <summary>
        /// Text of the last picked hint; when the box is set to it, TextChanged starts no new
        /// search.
        /// </summary>
        private string lastHintSet;
        /// <summary>
        /// Id of the picked town; empty means the forecast is asked for by the typed name.
        /// </summary>
        private string townID = "";
        private DispatcherTimer hintTimer;
        /// <summary>
        /// towns and hints are filled in the same order, so a hint's index in hints is its town's
        /// index in towns.
        /// </summary>
        List<TownGeneral> towns;
        List<String> hints;
        ObservableCollection<WeatherGeneral> weather;
        public WeatherControl() {
            InitializeComponent();
            Loaded += WeatherControl_Loaded;
            hintTimer = new DispatcherTimer();
            // Each change in the box restarts this timer, so a search runs only after two seconds
            // without typing.
            hintTimer.Interval = TimeSpan.FromSeconds(2);
            hintTimer.Tick += hintTimer_Tick;
        }

        void hintTimer_Tick(object sender, EventArgs e) {
            RestHelper.searchTownByName(prevText, searchTownResulParser);
            // Stopping after the first tick makes the search run once per pause.
            hintTimer.Stop();
        }

        void WeatherControl_Loaded(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// Runs when the debounced town search completes. On an empty result, hints is emptied and
        /// the list is cleared and hidden; towns keeps the last found towns.
        /// </summary>
        public void searchTownResulParser(RestHelper.CMD_TYPE code, object[] results) {
                // On an error the previous hints and list stay as they are.
                if (code == RestHelper.CMD_TYPE.CMD_ERROR) {
                    return;
                } 

                try {
                    List<TownGeneral> foundTowns = (List<TownGeneral>)results[0];
                    hints = new List<string>();
                    if (foundTowns.Count > 0) {
                        towns = foundTowns;
                        foreach (TownGeneral t in foundTowns) {
                            hints.Add(t.Name + " (" + t.Country + ")");
                        }
                    }
                        
                    // The list controls are set through the Dispatcher so that the change runs on
                    // the UI thread.
                    Dispatcher.BeginInvoke(() => {
                        hintList.ItemsSource = hints;
                        if (hints.Count > 0) {
                            hintList.Visibility = System.Windows.Visibility.Visible;
                        }
                        else {
                            hintList.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    });
                }
                   
                catch (Exception ex) {
                    D.e(ex);
                }

            
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            if (prevText != searchText.Text) {
                // Stopping and starting again restarts the two-second wait.
                if (hintTimer.IsEnabled) {
                    hintTimer.Stop();
                }
                if( searchText.Text != lastHintSet)
                hintTimer.Start();

                prevText = searchText.Text;
                // Any edit drops the picked town, so a typed name is not paired with an earlier
                // id.
                townID = "";
            }
        }

        private void hintList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            string sel = (string)hintList.SelectedItem;

            if (sel != null) {
                // Recorded before the text is set so that the TextChanged this causes does not
                // search for the picked hint.
                lastHintSet = sel;
                searchText.Text = sel;
                int index = hints.IndexOf(sel);
                // The bounds check covers towns and hints being out of step, for example while
                // towns is still null.
                if (index >= 0 && towns != null && index < towns.Count) {
                    TownGeneral t = towns[index];
                    townID = t.Id;
                }
                hintList.Visibility = System.Windows.Visibility.Collapsed;
                Button_Click(null, null);

            }

        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // A picked town's id is preferred; with neither an id nor text nothing is requested.
            if (townID != "") {
                RestHelper.forecastByTownId(townID, forecastResulParser);
            }
            else if (searchText.Text != "") {
                RestHelper.forecastByTownName(searchText.Text, forecastResulParser);
            }
        }

        public void forecastResulParser(RestHelper.CMD_TYPE code, object[] results) {
            if (code == RestHelper.CMD_TYPE.CMD_ERROR) {
                this.Dispatcher.BeginInvoke(() => { MessageBox.Show(App.rm.GetString("ID64"), App.rm.GetString("ID65"), MessageBoxButton.OK); });
                return;
            }

            try {
                List<WeatherGeneral> weatherArray = (List<WeatherGeneral>)results[0];
                // On an empty forecast the list keeps showing its earlier items while weather
                // becomes the empty collection, so updateWeatherList then does nothing.
                weather = new ObservableCollection<WeatherGeneral>();
                foreach (WeatherGeneral w in weatherArray) {
                    weather.Add(w);
                }
                if (weather.Count > 0) {
                    convertWeatherListInit();
                    Dispatcher.BeginInvoke(() => {
                        weatherList.ItemsSource = weather;

                    });
                    
                }
           }
         catch (Exception ex) {
                D.e(ex);
                // An answer that cannot be read ends as an error code does.
                forecastResulParser(RestHelper.CMD_TYPE.CMD_ERROR, null);
            }
        }


        public void updateWeatherList() {
            if (weather != null && weather.Count > 0) {
            convertWeatherList();
            Dispatcher.BeginInvoke(() => {
                weatherList.ItemsSource = weather;
                weatherList.UpdateLayout();
            });
                    
            }
        }
        

        /// <summary>
        /// Service values are read as invariant-culture Celsius and rewritten in the "F"
        /// fixed-point format of the current culture, the form the later conversions parse; for
        /// example "20" becomes 68.00 in Fahrenheit or 20.00 in Celsius.
        /// </summary>
        public void convertWeatherListInit() {
            if (!GlobalVars.isWeatherCelsium) {
                foreach (WeatherGeneral w in weather) {
                    w.tempDay = invariantToImperial(w.tempDay);
                    w.tempNight = invariantToImperial(w.tempNight);
                    w.tempEvening = invariantToImperial(w.tempEvening);
                    w.tempMorning = invariantToImperial(w.tempMorning);
                }
            }
            else {
                foreach (WeatherGeneral w in weather) {
                    // As in Fahrenheit, a value that fails to parse is kept; here the entry's later
                    // values then stay as they came.
                    try {
                        w.tempDay = Double.Parse(w.tempDay,CultureInfo.InvariantCulture).ToString("F");
                        w.tempNight = Double.Parse(w.tempNight, CultureInfo.InvariantCulture).ToString("F");
                        w.tempEvening = Double.Parse(w.tempEvening, CultureInfo.InvariantCulture).ToString("F");
                        w.tempMorning = Double.Parse(w.tempMorning, CultureInfo.InvariantCulture).ToString("F");
                    }
                    catch (Exception) {
                    }
                }

            }
        }
        /// <summary>
        /// Converts the shown values after the unit setting has been switched, so it expects them
        /// to be in the other unit: with Fahrenheit now chosen 20.00 becomes 68.00, and with
        /// Celsius 68.00 becomes 20.00. Each switch rounds to the "F" format again.
        /// </summary>
        public void convertWeatherList() {
            if (!GlobalVars.isWeatherCelsium) {
                ObservableCollection<WeatherGeneral> convertedList = new ObservableCollection<WeatherGeneral>();
                foreach (WeatherGeneral w in weather) {
                    w.tempDay = toImperial(w.tempDay);
                    w.tempNight = toImperial(w.tempNight);
                    w.tempEvening = toImperial(w.tempEvening);
                    w.tempMorning = toImperial(w.tempMorning);
                    convertedList.Add(w);

                }
                // The same objects go into a new collection, so updateWeatherList gives
                // ItemsSource a different instance.
                weather = convertedList;
            }
            else {
                ObservableCollection<WeatherGeneral> convertedList = new ObservableCollection<WeatherGeneral>();
                foreach (WeatherGeneral w in weather) {
                    w.tempDay = fromImperial(w.tempDay);
                    w.tempNight = fromImperial(w.tempNight);
                    w.tempEvening = fromImperial(w.tempEvening);
                    w.tempMorning = fromImperial(w.tempMorning);
                    convertedList.Add(w);

                }
                weather = convertedList;

            }
        }

        /// <summary>
        /// Parses with the invariant culture because the service text is not yet in the current
        /// culture's format; text that fails to parse is returned unchanged.
        /// </summary>
        private string invariantToImperial(string p) {
            try {
                double value = double.Parse(p, CultureInfo.InvariantCulture);
                p = (32 + 1.8 * value).ToString("F");
            }
            catch (Exception) { 

            }
            return p;
        }
        private string toImperial( string p) {
            try {
                // Parses with the current culture, matching the "F" strings written by the earlier
                // conversion.
                double value = double.Parse(p);
                p = (32 + 1.8 * value).ToString("F");
            }
            catch (Exception) {

            }
            return p;
        }
        private string fromImperial(string p) {
            try {
                double value = double.Parse(p);
                // Inverse of the Fahrenheit formula: 68 gives (68 - 32) / 1.8 = 20.
                p = ((value - 32) / 1.8).ToString("F");
            }
            catch (Exception) {

            }
            return p;
        }
        

    }
}
