/*
 * Shows the items of GlobalVars.curExpList grouped by category in a GroupedListBox, along with
 * their total. Add, edit and row taps fill GlobalVars.curExpItem, curExpItemIdx and curMode and
 * then navigate to ExpItemPage, which reads those globals. Delete asks for confirmation, removes
 * the item and its photo file, saves, then regroups the list and recomputes the total. On
 * navigation the back stack is cut to one entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyUnits.DataModel;
using MyUnits.Utils;


namespace MyUnits.Expenses
{
    public partial class ShowEditExpListPage : PhoneApplicationPage
    {

        GlobalVars.PageMode curMode;

        public ShowEditExpListPage()
        {
            InitializeComponent();

            curMode = GlobalVars.curMode;

            Loaded += new RoutedEventHandler(ShowEditExpListPage_Loaded);

            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
        }

        void ShowEditExpListPage_Loaded(object sender, RoutedEventArgs e)
        {
            // ugly workaround for databinding problems (bindings are not updated since last element is deleted)
            listNameText.Text = GlobalVars.curExpList.name;
            // Runs on every Loaded, so the total reflects items added or edited on ExpItemPage.
            updateSum();
            // Rows are grouped by each item's category; the GroupedListBox rebuilds only once both
            // this function and ItemsSource are set.
            groupListViewer.GetGroupNameFunc = delegate(Object o)
            {
                return ((ExpenseItem)o).category;
            };

            groupListViewer.ItemsSource = GlobalVars.curExpList.items;
            this.ApplicationBar = (ApplicationBar)(Resources["AppBar1"]);

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // RemoveBackEntry drops the newest entry, so with three entries the two most recent go
            // and only the oldest stays as the Back target.
            while (this.NavigationService.BackStack.Count() > 1)
            {
                this.NavigationService.RemoveBackEntry();
            }

            return;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        void updateSum()
        {
            double sum = 0.0;
            foreach (ExpenseItem ei in GlobalVars.curExpList.items)
            {
                sum += ei.value;
            }

            // "F" uses the culture's default number of decimals, so 12.5 becomes "12.50" under a
            // two-decimal culture.
            listSumText.Text = sum.ToString("F");
        }

        public void addClick(object sender, EventArgs e)
        {
            GlobalVars.curExpItem = new ExpenseItem();

            GlobalVars.curExpItem.date = DateTime.Now.ToString();
            // Post-increment: when lastID is 7 the name is "# 7" and lastID becomes 8.
            GlobalVars.curExpItem.name = "# " + (GlobalVars.curExpList.lastID++);
            // The default category is the last entry in the list; an empty category list would
            // throw here.
            GlobalVars.curExpItem.category = GlobalVars.expenses.categories[GlobalVars.expenses.categories.Count - 1];
            // Falls back to "US $" until saveClick has stored a currency for a new item.
            Voyager.Utils.AppSettings.TryGetSetting(GlobalVars.SETTINGS_LAST_CURRENCY, out string str, "US $");
            GlobalVars.curExpItem.currency = str;


            GlobalVars.curMode = GlobalVars.PageMode.PM_NEW;

            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/Expenses/ExpItemPage.xaml", UriKind.Relative));
        }

        public void editClick(object sender, RoutedEventArgs e)
        {
            // Each row's DataContext is the GroupedListItem wrapper, and the expense itself sits
            // in its Item.
            ExpenseItem ei = ((sender as FrameworkElement).DataContext as GroupedListBox.GroupedListItem).Item as ExpenseItem;

            // The page edits the object that clone() returns; only saveClick puts it into the list
            // at curExpItemIdx.
            GlobalVars.curExpItem = ei.clone();
            GlobalVars.curExpItemIdx = GlobalVars.curExpList.items.IndexOf(ei);
            GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;

            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/Expenses/ExpItemPage.xaml", UriKind.Relative));
        }


        public void deleteClick(object sender, RoutedEventArgs e)
        {
            ExpenseItem ei = ((sender as FrameworkElement).DataContext as GroupedListBox.GroupedListItem).Item as ExpenseItem;

            if (MessageBox.Show("", App.rm.GetString("ID60"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                try
                {
                    GlobalVars.curExpList.items.Remove(ei);

                    // The photo file is deleted only after the item has left the list.
                    if (ei.photoURL != "") Helpers.deleteFile(ei.photoURL);

                    GlobalVars.curExpList.lastDate = DateTime.Now.ToString("g");
                    StorageHelper.saveExpenses();

                    // Assigning ItemsSource makes the GroupedListBox regroup, because its setter
                    // rebuilds the rows.
                    groupListViewer.ItemsSource = GlobalVars.curExpList.items;
                    updateSum();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error. Data not deleted!");
                    return;
                }
            }
        }

        private void StackPanel_Tap_1(object sender, GestureEventArgs e)
        {
            ExpenseItem ei = ((sender as FrameworkElement).DataContext as GroupedListBox.GroupedListItem).Item as ExpenseItem;
            
            // Header rows have no Item, so a tap on one yields null and is ignored.
            if (ei == null) return;

            GlobalVars.curExpItem = ei.clone();
            GlobalVars.curExpItemIdx = GlobalVars.curExpList.items.IndexOf(ei);
            GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;

            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/Expenses/ExpItemPage.xaml", UriKind.Relative));
        }
    }
}
