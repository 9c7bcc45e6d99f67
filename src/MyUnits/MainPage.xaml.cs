/*
 * Main hub page: a pivot whose items are trimmed by GlobalVars.visiblePivot at construction, with
 * the last selected item restored from settings and saved again on each selection change.
 * Switching pivots binds the matching list control to its shared database or country list, then
 * swaps in the application bar resource for that pivot and localizes the button labels. Country
 * entries are created, opened, edited and deleted here; the chosen Country and a PageMode are
 * placed in GlobalVars before navigating to the country page. Trial users are prompted on the
 * page's first load, and taps on the about pivot launch store, email and browser tasks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.IsolatedStorage;
using System.Device.Location;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Microsoft.Live;

using MyUnits.Utils;
using MyUnits.Info;
using MyUnits.Pack;

using MyUnits.PackTemplate;
using MyUnits.Weather;
using System.Windows.Media;

namespace MyUnits
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            try
            {
                InitializeComponent();

                // избавляемся от отключенных pivot
                for (int i = GlobalVars.visiblePivot.Length - 1; i >= 0; i--)
                {
                    if (GlobalVars.visiblePivot[i] == false)
                    {
                        mainPivot.Items.RemoveAt(i);
                    }
                }

                // The saved index is applied after hidden pivots are removed, so it counts only
                // the remaining items (a larger one selects the last); with no saved value it is 0.
                int lastPivotNum;
                Voyager.Utils.AppSettings.TryGetSetting<int>(GlobalVars.SETTINGS_LAST_PIVOT_NUM, out lastPivotNum, 0);
                mainPivot.SelectedIndex = Math.Min(lastPivotNum, mainPivot.Items.Count - 1);

                // Set the data context of the page to the view model
                DataContext = App.ViewModel;
                this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            }
            catch (Exception ex)
            {
                D.e(ex);
            }
        }

        private PackTemplateCatalog packTemplCat2
        {
            get; set;
        }

        /// <summary>
        /// Reads the remaining trial runs, 10 when none are stored. OK opens the store detail task
        /// and returns before storing, so the count stays as it was. Cancel at 0 quits the app;
        /// otherwise Cancel stores one less, e.g. a stored 3 becomes 2.
        /// </summary>
        public void showTrial()
        {
            int demoCount;
            Voyager.Utils.AppSettings.TryGetSetting<int>(GlobalVars.SETTINGS_DEMO_RUN_COUNT, out demoCount, 10);
            string caption = "You are using limited Trial version. It has full functionality bu You have " + demoCount + " trial run left. To get a full functionality you have to buy a full version. Do you want to buy it right now?";
            if (MessageBox.Show(caption, "Warning", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Microsoft.Phone.Tasks.MarketplaceDetailTask marketplaceDetailTask = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                marketplaceDetailTask.Show();
                return;
            }
            else
            {
                if (demoCount == 0)
                {
                    App.Quit();
                    return;
                }
                else
                {
                    demoCount--;
                }
            }
            Voyager.Utils.AppSettings.StoreSetting<int>(GlobalVars.SETTINGS_DEMO_RUN_COUNT, demoCount);
        }

        /// <summary>
        /// Limits the trial prompt to the first Loaded event of this page instance, since Loaded
        /// can fire again when the page is returned to.
        /// </summary>
        private bool isFirstLaunch = true;

        // action on main page load
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model's IsDataLoaded flag keeps repeated Loaded events from loading the
            // data twice.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            if (isFirstLaunch)
            {
                isFirstLaunch = false;
                if (App.IsTrial)
                {
                    showTrial();
                }
            }
        }

        // выбор другой страницы ListBox
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            // The saved index counts only the pivot items left after trimming, which matches how
            // the constructor restores it.
            Voyager.Utils.AppSettings.StoreSetting<int>(GlobalVars.SETTINGS_LAST_PIVOT_NUM, ((Pivot)sender).SelectedIndex);

            // Maps the selected item's name to a code that also picks the "AppBar" + code
            // resource, e.g. "currPivot" gives 5 and so "AppBar5". Names not listed keep -1.
            int flag = -1;
            PivotItem item = ((Pivot)sender).SelectedItem as PivotItem;
            if (item.Name == "infoPivot")
            {
                flag = 0;
            }
            if (item.Name == "pack2")
            {
                flag = 1;
            }
            if (item.Name == "todoPivot")
            {
                flag = 2;
            }
            if (item.Name == "expensePivot")
            {
                flag = 3;
            }
            if (item.Name == "unitPivot")
            {
                flag = 4;
            }
            if (item.Name == "currPivot")
            {
                flag = 5;
            }
            if ( item.Name == "weatherPivot")
            {
                flag = 6;
            }
            if (item.Name == "itemAbout")
            {
                flag = 7;
            }

            switch (flag)
            {
                
                case 1:
                    {
                        packList.setDb(GlobalVars.packDB);
                        break;
                    }
                case 0:
                    {
                        // The bar assigned at the end from the "AppBar0" lookup replaces this
                        // null.
                        ApplicationBar = null;
                        if (!App.ViewInfo.IsDataLoaded)
                        {
                            App.ViewInfo.LoadInitialInfoData();
                        }
                        // Countries are loaded on the first visit only, and the shared list itself
                        // is bound.
                        if (GlobalVars.countryList == null)
                        {
                            StorageHelper.loadCountries();
                        }
                        InfoListBox.ItemsSource = GlobalVars.countryList;
                        break;
                    }
                case 2:
                    {
                        todoList.setDb(GlobalVars.todoDB);
                        break;

                    }
            }


            // Weather takes its own path because its button label depends on the unit flag rather
            // than on a fixed English text; the return skips the generic lookup below.
            if (flag == 6) // weater
            {
                // The default unit follows the current region, with metric regions defaulting to
                // true.
                bool def = false;
                if (System.Globalization.RegionInfo.CurrentRegion.IsMetric)
                {
                    def = true;
                }
                else def = false;

                Voyager.Utils.AppSettings.TryGetSetting<bool>(GlobalVars.SETTINGS_WEATHER_IS_CELSIUM, out GlobalVars.isWeatherCelsium, def);
                // Writing the value back stores the region-based default on the first visit, so
                // later visits read the stored value instead of the region.
                Voyager.Utils.AppSettings.StoreSetting<bool>(GlobalVars.SETTINGS_WEATHER_IS_CELSIUM, GlobalVars.isWeatherCelsium);
                ApplicationBar appBar = Resources["AppBar" + flag] as ApplicationBar;
                foreach (var button in appBar.Buttons)
                {
                    ApplicationBarIconButton ApplicationButton = button as ApplicationBarIconButton;
                    if (ApplicationButton != null)
                    {
                        if (GlobalVars.isWeatherCelsium)
                        {
                            ApplicationButton.Text = App.rm.GetString("ID72");
                        }
                        else
                        {
                            ApplicationButton.Text = App.rm.GetString("ID71");
                        }
                    }
                }
                ApplicationBar = appBar;
                return;
            }


            // The as-cast yields null for a resource that is not an ApplicationBar, and that null
            // is assigned as is.
            ApplicationBar appBar2 = Resources["AppBar" + flag] as ApplicationBar;
            if (appBar2 != null)
            {
                foreach (var button in appBar2.Buttons)
                {
                    ApplicationBarIconButton ApplicationButton = button as ApplicationBarIconButton;
                    if (ApplicationButton != null)
                    {
                        // Labels are matched by their English design-time text and replaced with
                        // resource strings. A label already replaced by a different string no
                        // longer matches, so revisiting the same bar leaves it alone.
                        if (ApplicationButton.Text == "add")
                        {
                            ApplicationButton.Text = App.rm.GetString("ID2");
                        }
                        if (ApplicationButton.Text == "close")
                        {
                            ApplicationButton.Text = App.rm.GetString("ID3");
                        }
                        if (ApplicationButton.Text == "calculator")
                        {
                            ApplicationButton.Text = App.rm.GetString("ID4");
                        }
                    }
                }
            }

            ApplicationBar = appBar2;
         }

        /// <summary>
        /// Runs on every navigation to the page, including returns from other pages. Countries are
        /// reloaded from storage each time, and the list of the selected pivot is bound again to
        /// its shared database.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            StorageHelper.loadCountries();
            if (GlobalVars.countryList != null)
            {
                InfoListBox.ItemsSource = GlobalVars.countryList;
            }
            if (((PivotItem)mainPivot.SelectedItem).Name == "pack2")
            {
                packList.setDb(GlobalVars.packDB);
            }
            if (((PivotItem)mainPivot.SelectedItem).Name == "todoPivot")
            {
                todoList.setDb(GlobalVars.todoDB);
            }
        }

        private void TBInfoList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void AboutInfo_Click(object sender, EventArgs e)
        {
        }

        private void AddPack_Click(object sender, EventArgs e)
        {
            packList.addElement();
        }

        private void AddTodo_Click(object sender, EventArgs e)
        {
            todoList.addElement();
        }

        private void AddExp_Click(object sender, EventArgs e)
        {
            expenseList.addElement();
        }

        private void AddListTextBox2_KeyUp_1(object sender, KeyEventArgs e)
        {
            // Moving focus to the page takes it away from the text box, which closes the software
            // keyboard. The other Enter handlers below and closKeyboardClick work the same way.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();
            }
        }

        private void AddListTextBox_KeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();
            }
        }

        private void TBPackList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).Foreground = new SolidColorBrush(Colors.Green);
        }

        private void MenuItemPack_Click(object sender, RoutedEventArgs e)
        {

        }


        private void AddListTextBox1_KeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();
            }
        }

        private void AddListTextBoxInfo_KeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();
            }
        }


        // show/hide calculator
        private void calc_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            // Shows the converter or the calculator, never both. setFlags is called before the
            // calculator is shown. Going back, a non-null lastRes is copied into the converter
            // input so a computed value carries over, and each side has its own bar, "AppBar5_1"
            // or "AppBar5".
            if (currencyConverter.Visibility == Visibility.Visible)
            {
                currencyConverter.Visibility = Visibility.Collapsed;
                currencyCalculator.setFlags();
                currencyCalculator.Visibility = Visibility.Visible;
                button.Text = App.rm.GetString("ID4");

                ApplicationBar = Resources["AppBar5_1"] as ApplicationBar;
            }
            else
            {
                currencyConverter.Visibility = Visibility.Visible;
                currencyCalculator.Visibility = Visibility.Collapsed;
                button.Text = App.rm.GetString("ID54");
                if (currencyCalculator.lastRes != null)
                {
                    currencyConverter.setInputValue(currencyCalculator.lastRes);
                }
                ApplicationBar = Resources["AppBar5"] as ApplicationBar;
            }
        }

        // добавление новой страны
        private void AddInfo_Click(object sender, EventArgs e)
        {
            Coding4Fun.Toolkit.Controls.InputPrompt prompt = new Coding4Fun.Toolkit.Controls.InputPrompt();
            // Runs when the prompt closes. Only Ok creates a Country named by the typed text, in
            // mode PM_NEW, before navigating; a cancelled prompt changes nothing.
            prompt.Completed += (s, res) =>
            {
                if (res.PopUpResult == Coding4Fun.Toolkit.Controls.PopUpResult.Ok)
                {
                    GlobalVars.curMode = GlobalVars.PageMode.PM_NEW;
                    GlobalVars.currentCountry = new Country();
                    GlobalVars.currentCountry.Name = res.Result;
                    NavigationService.Navigate(new Uri("/Pages/CountryViewPage.xaml", UriKind.Relative)); 
                }
            };
            prompt.Title = App.rm.GetString("ID57");
            prompt.Message = App.rm.GetString("ID58");
            prompt.Show();
        }

        private void InfoListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // The count check ignores the second event raised when SelectedIndex is reset to -1
            // below, since that event removes a selection without adding one.
            if (e.AddedItems.Count > 0)
            {
                try
                {
                    String type = ((Country)e.AddedItems[0]).ItemType;
                    // Rows whose ItemType is "header" are not opened.
                    if (type == "header")
                    {
                        return;
                    }
                    GlobalVars.currentCountry = (Country)e.AddedItems[0];
                    GlobalVars.curMode = GlobalVars.PageMode.PM_VIEW;
                    // The selection is cleared after navigating, so tapping the same row again
                    // raises SelectionChanged.
                    NavigationService.Navigate(new Uri("/Pages/CountryViewPage.xaml", UriKind.Relative));
                    ((ListBox)sender).SelectedIndex = -1;

                }
                catch (Exception)
                {
                }
            }
        }

        private void MenuItemInfo_Click(object sender, RoutedEventArgs e)
        {
            // The context menu's DataContext is the Country of its row. The action is chosen by
            // comparing the menu header with resource strings ID66 and ID67.
            Country cur = (Country)(sender as FrameworkElement).DataContext;
            MenuItem item = sender as MenuItem;
            string header = item.Header.ToString();
            if (header == App.rm.GetString("ID66")) // редактировать
            {
                try
                {
                    if (cur != null)
                    {
                        GlobalVars.currentCountry = cur;
                        GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;
                        NavigationService.Navigate(new Uri("/Pages/CountryViewPage.xaml", UriKind.Relative)); 
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (header == App.rm.GetString("ID67")) // удалить
            {
                if (MessageBox.Show("", App.rm.GetString("ID60"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    try
                    {
                        // IndexOf gives -1 when cur is not in the list, and RemoveAt then throws;
                        // that case and any save failure end in the error message. Saving and then
                        // reloading rebinds the list to what storage now holds.
                        GlobalVars.countryList.RemoveAt(GlobalVars.countryList.IndexOf(cur));
                        StorageHelper.saveCountries();
                        StorageHelper.loadCountries();
                        if (GlobalVars.countryList != null)
                        {
                            InfoListBox.ItemsSource = GlobalVars.countryList;
                        }

                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error. Data not deleted!");
                    }
                }
            }
        }

        private void btnAddInfo_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mainPivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
        }

        private void About_ReviewTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the store review page for this app.
            Microsoft.Phone.Tasks.MarketplaceReviewTask marketplaceReviewTask =
new Microsoft.Phone.Tasks.MarketplaceReviewTask();

            marketplaceReviewTask.Show();
        }

        // почта поддержки
        private void About_Support_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the mail composer with the support address filled in.
            Microsoft.Phone.Tasks.EmailComposeTask emailComposeTask = new Microsoft.Phone.Tasks.EmailComposeTask();

            emailComposeTask.To = "support@appmaker.example";

            emailComposeTask.Show();
        }

        private void About_Moregame_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the developer's web page in the browser.
            Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();

            webBrowserTask.Uri = new Uri("http://www.appmaker.example");

            webBrowserTask.Show();
        }

        private void closKeyboardClick(object sender, EventArgs e)
        {
            this.Focus();
        }


        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Flips the weather unit and stores it, relabels the "AppBar6" buttons the same way
            // the pivot handler does, then refreshes the weather list.
            GlobalVars.isWeatherCelsium = !GlobalVars.isWeatherCelsium;
            Voyager.Utils.AppSettings.StoreSetting<bool>(GlobalVars.SETTINGS_WEATHER_IS_CELSIUM, GlobalVars.isWeatherCelsium);
            ApplicationBar appBar = Resources["AppBar6"] as ApplicationBar;
            foreach (var button in appBar.Buttons)
            {
                ApplicationBarIconButton ApplicationButton = button as ApplicationBarIconButton;
                if (ApplicationButton != null)
                {
                    if (GlobalVars.isWeatherCelsium)
                    {
                        ApplicationButton.Text = App.rm.GetString("ID72");
                    }
                    else
                    {
                        ApplicationButton.Text = App.rm.GetString("ID71");
                    }
                }
            }
            ApplicationBar = appBar;
            weatherControl.updateWeatherList();
       }

        private void About_LinkTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask;
            webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();

            // Opens the app's store page in the browser.
            webBrowserTask.Uri = new Uri("http://www.windowsphone.com/s?appid=YOUR_APP_ID");

            webBrowserTask.Show();
        }
    }
}
