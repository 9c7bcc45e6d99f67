/*
 * Shows or edits the country in GlobalVars.currentCountry, bound as the page's DataContext, and
 * switches controls between read-only and editable by GlobalVars.curMode. A one-second timer keeps
 * a local-time field current for that country. Save flushes the focused TextBox, inserts a new
 * country into GlobalVars.countryList after the first entry of its continent, then persists
 * through StorageHelper.saveCountries. Delete removes the current entry and persists. In view
 * mode, tapping the coordinates or the link opens a map or a browser task.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using MyUnits.Info;
using MyUnits.Utils;

namespace MyUnits.Pages {
    public partial class CountryViewPage : PhoneApplicationPage {

        DispatcherTimer timer;

        public CountryViewPage() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CountryViewPage_Loaded);
            this.Unloaded += (s, e) => timer.Stop();
        }

        private void CountryViewPage_Loaded(object sender, RoutedEventArgs e) {
            FillCountryData();
            // The timer ticks once a second so the shown local time stays current, even though
            // only hours and minutes are displayed. Each load starts one, and the page's unload
            // stops it.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            // View mode makes the whole ScrollView read-only, uses AppBar1, and lets the rating
            // and continent list ignore taps. Every other mode reverses all of this and uses
            // AppBar0.
            if (GlobalVars.curMode == GlobalVars.PageMode.PM_VIEW) {
                Helpers.setReadOnly(ScrollView, true);
                ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                starRatingControl_HumanDevelIndex.IsReadOnly = true;
                starRatingControl_HumanDevelIndex.IsHitTestVisible = false;
                ContinentList.IsHitTestVisible = false;
            } else {
                Helpers.setReadOnly(ScrollView, false);
                ApplicationBar = (ApplicationBar)Resources["AppBar0"];
                starRatingControl_HumanDevelIndex.IsReadOnly = false;
                starRatingControl_HumanDevelIndex.IsHitTestVisible = true;
                ContinentList.IsHitTestVisible = true;

                // Only direct children of coutryMainGrid are scanned, so a TextBox nested deeper
                // gets no select-on-focus handler.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(coutryMainGrid); ++i) {
                    DependencyObject dpo = VisualTreeHelper.GetChild(coutryMainGrid, i);
                    if (dpo is TextBox) {
                        TextBox tb = (TextBox)dpo;
                        tb.GotFocus += new RoutedEventHandler(ctrl_GotFocus);
                    }
                }
            }
            // CurrentTime is read-only in every mode because the timer overwrites its text each
            // second.
            CurrentTime.IsReadOnly = true;
        }

        private void ctrl_GotFocus(object sender, RoutedEventArgs e) {
            (sender as TextBox).SelectAll();
        }
        private void FillCountryData() {
            DataContext = GlobalVars.currentCountry;
        }

        void timer_Tick(object sender, EventArgs e) {
            Dispatcher.BeginInvoke(() => {
                // Local time is UTC plus the country's delta from Helpers.getTimeDelta. For
                // example, at 10:15 UTC with a +3 hour delta, the field shows "13:15".
                DateTime time = DateTime.Now.ToUniversalTime() + Helpers.getTimeDelta(GlobalVars.currentCountry);
                CurrentTime.Text = time.ToString("HH:mm");
            });
        }

        private void Cancel_Click(object sender, EventArgs e) {
            NavigationService.GoBack();
        }

        private void Save_Click(object sender, EventArgs e) {
            try {
                // App bar buttons do not take focus, so the focused TextBox's binding is pushed to
                // the country before it is inserted or saved.
                var ctrl = FocusManager.GetFocusedElement();
                if (ctrl != null && ctrl is TextBox) {
                    var be = (ctrl as TextBox).GetBindingExpression(TextBox.TextProperty);
                    be.UpdateSource();
                }
                // Only a new country is inserted into the list. In other modes this step is
                // skipped and the list is just saved.
                if (GlobalVars.curMode == GlobalVars.PageMode.PM_NEW) {
                    var currentCountry = GlobalVars.currentCountry;
                    // ItemType "item" makes InfoTemplateSelector render the entry with its Item
                    // template.
                    currentCountry.ItemType = "item";
                    currentCountry.InitialData = false;
                    // The new country goes right after the first list entry with the same
                    // continent. For example, with [Europe, France, Asia, Japan] and Continent
                    // Asia, the match is at index 2 and the country is inserted at index 3.
                    Country header = GlobalVars.countryList.FirstOrDefault((c) => c.Continent == currentCountry.Continent);
                    if (header == null) {
                        // If no entry shares its continent, the country adopts the continent of
                        // the entry at index 0 and is inserted at index 1.
                        header = GlobalVars.countryList[0];
                        currentCountry.Continent = header.Continent;
                    }
                    int headerIndex = GlobalVars.countryList.IndexOf(header);
                    GlobalVars.countryList.Insert(headerIndex + 1, currentCountry);
                }
                StorageHelper.saveCountries();
                MessageBox.Show(App.rm.GetString("ID61"));
                NavigationService.GoBack();
            } catch (Exception) {
                MessageBox.Show(App.rm.GetString("ID62"));
            }
        }

        private void Delete_Click(object sender, EventArgs e) {
            if (MessageBox.Show("", App.rm.GetString("ID60"), MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                try {
                    // If currentCountry is not in the list, IndexOf returns -1, RemoveAt throws,
                    // and the catch below reports the error.
                    GlobalVars.countryList.RemoveAt(GlobalVars.countryList.IndexOf(GlobalVars.currentCountry));
                    GlobalVars.currentCountry = null;
                    StorageHelper.saveCountries();
                    MessageBox.Show(App.rm.GetString("ID63"));
                    NavigationService.GoBack();
                } catch (Exception) {
                    MessageBox.Show("Error. Data not deleted!");
                }
            }
        }

        private void CoordinatesDegree_Tap(object sender, GestureEventArgs e) {
            try {
                // Opening the map only reacts in view mode.
                if (GlobalVars.curMode != GlobalVars.PageMode.PM_VIEW)
                    return;
                var country = (sender as FrameworkElement).DataContext as Country;
                // GPSCapital holds "latitude,longitude" in invariant culture. For example,
                // "48.85,2.35" centers the map at 48.85, 2.35 with zoom 12. With fewer than two
                // parts, nothing opens.
                if (country != null && country.GPSCapital != null && country.GPSCapital.Length > 0) {
                    var coord = country.GPSCapital.Split(',');
                    double lat = 0, lon = 0;
                    if (coord.Length > 1) {
                        try {
                            lat = double.Parse(coord[0], CultureInfo.InvariantCulture);
                            lon = double.Parse(coord[1], CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                        BingMapsTask bingMaps = new BingMapsTask();
                        bingMaps.Center = new GeoCoordinate(lat, lon);
                        bingMaps.ZoomLevel = 12;
                        bingMaps.Show();
                    }
                }
            } catch (Exception excep) {
                D.e(excep);
            }
        }

        private void ExternalLink_Tap(object sender, GestureEventArgs e) {
            // Opening the link only reacts in view mode.
            if (GlobalVars.curMode != GlobalVars.PageMode.PM_VIEW)
                return;
            try {
                var country = (sender as FrameworkElement).DataContext as Country;
                if (country != null && country.ExternalLink != null && country.ExternalLink != "") {
                    WebBrowserTask browsing = new WebBrowserTask();
                    // A malformed link makes the Uri constructor throw, and the empty catch leaves
                    // the page unchanged.
                    browsing.Uri = new Uri(country.ExternalLink);
                    browsing.Show();
                }
            } catch (Exception) {
            }
        }
    }
}
