/*
 * Shows the expense lists and sends the user to the view/edit page or the export page, or deletes
 * a list. Each handler passes its target through GlobalVars: curExpList holds the chosen list, and
 * curMode tells the expense page whether to view, edit or fill a new list. GlobalVars.expenses
 * must already be loaded, because the list source is bound on Loaded. Changes to the collection
 * are written with StorageHelper.saveExpenses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Coding4Fun.Toolkit.Controls;
using System.Threading;
namespace MyUnits.Expenses
{
    public partial class ExpensesControl : UserControl
    {
        public ExpensesControl()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ExpensesControl_Loaded);
            // Takes the language from the thread's culture, so dates and numbers shown through
            // bindings follow the regional format.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentCulture.Name); 
        }

        void ExpensesControl_Loaded(object sender, RoutedEventArgs e)
        {
            selectorMain.ItemsSource = GlobalVars.expenses.lists;
        }

        private void editClick(object sender, RoutedEventArgs e)
        {
            
            // The tapped button's DataContext is the list row it sits in.
            DataModel.ExpenseList el = (sender as FrameworkElement).DataContext as DataModel.ExpenseList;
            GlobalVars.curExpList = el;
            GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;
            (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Expenses/ShowEditExpListPage.xaml", UriKind.Relative));
        }


        private void deleteClick(object sender, RoutedEventArgs e)
        {
            DataModel.ExpenseList el = (sender as FrameworkElement).DataContext as DataModel.ExpenseList;
            // Nothing changes unless the user confirms with OK.
            if (MessageBox.Show("", App.rm.GetString("ID60"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                try
                {
                    // If any step throws, saveExpenses is not reached and the error box appears,
                    // but steps already done are not undone.
                    GlobalVars.expenses.lists.Remove(el);
                    foreach (DataModel.ExpenseItem ei in el.items)
                    {
                        if (ei.photoURL != "")
                        {
                            Utils.Helpers.deleteFile(ei.photoURL);
                        }
                    }
                    selectorMain.ItemsSource = GlobalVars.expenses.lists;
                    StorageHelper.saveExpenses();
                }
                catch (Exception) 
                {
                    MessageBox.Show("Error. Data not deleted!");
                }
            }
        }

        internal void addElement()
        {
            InputPrompt ip = new InputPrompt();
            ip.Completed += (object s, PopUpEventArgs<string, PopUpResult> res) =>
            {
                // Cancel or an empty name does nothing.
                if (res.PopUpResult == PopUpResult.Ok && res.Result != "")
                {

                    GlobalVars.curExpList = new DataModel.ExpenseList();
                    // The "g" format gives short date plus short time in the current culture.
                    GlobalVars.curExpList.lastDate = DateTime.Now.ToString("g");
                    GlobalVars.curExpList.name = res.Result;
                    // The new list joins the collection before the page opens, and PM_NEW tells
                    // that page it is a fresh list.
                    GlobalVars.expenses.lists.Add(GlobalVars.curExpList);
                    GlobalVars.curMode = GlobalVars.PageMode.PM_NEW;
                    (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Expenses/ShowEditExpListPage.xaml", UriKind.Relative));
                }
            };
            ip.Title = App.rm.GetString("ID47");
            ip.Message = App.rm.GetString("ID59");
            ip.Show();
        }


        private void selectorMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void exportClick(object sender, RoutedEventArgs e)
        {
            DataModel.ExpenseList el = (sender as FrameworkElement).DataContext as DataModel.ExpenseList;
            // Only the target list is set; curMode keeps whatever value it had.
            GlobalVars.curExpList = el;
            (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/LoginSkyPage.xaml", UriKind.Relative));
        }


        private void selectorMain_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // SelectedItem is null when no row is selected, and then nothing happens.
            DataModel.ExpenseList el = selectorMain.SelectedItem as DataModel.ExpenseList;
            if (el != null)
            {
                GlobalVars.curExpList = el;
                GlobalVars.curMode = GlobalVars.PageMode.PM_VIEW;
                (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Expenses/ShowEditExpListPage.xaml", UriKind.Relative));
            }
        }



    }
}
