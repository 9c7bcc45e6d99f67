/*
 * Wraps a GroupedListBox that shows the lists of a DBClass grouped by category, with the item
 * count in each header. setDb must run first, because it supplies the database, the grouping and
 * header functions, and the source. Selecting or tapping a list sets GlobalVars.curList, curDB and
 * view mode and then opens ShowListPage; the context menu either deletes a list or opens it in
 * edit mode. addElement starts a new list and opens NewListPage2.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using MyUnits.DataModel;

namespace MyUnits
{
    public partial class GroupListViewer : UserControl
    {
        /// <summary>
        /// Stays null until setDb is called; addElement and the menu handlers rely on it.
        /// </summary>
        private DataModel.DBClass db;


        public GroupListViewer()
        {
            InitializeComponent();

            // Setting the property also subscribes this handler to the inner selector.
            groupListViewer.SelectionChanged = this.selectionChangedEventHandler;
        }

        public void selectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                try
                {
                    // The casts and navigation are inside the try, so a failure here is logged and
                    // selection carries on; header rows give a null Item and are skipped.
                    ItemList il = (ItemList)((GroupedListBox.GroupedListItem)e.AddedItems[0]).Item;
                    if (il != null)
                    {
                        GlobalVars.curList = il;
                        GlobalVars.curDB = this.db;
                        GlobalVars.curMode = GlobalVars.PageMode.PM_VIEW;
                        ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/ShowListPage.xaml", UriKind.Relative));
                    }
                }
                catch (Exception exc)
                {
                    D.e(exc);
                }

            }
        }

        public void refreshList()
        {
            groupListViewer.rebuildItemsSource();
        }

        public void setDb(DataModel.DBClass _db)
        {
            this.db = _db;
            groupListViewer.FormatGroupNameFunc = delegate(string s, List<Object> l)
            {
                // A group "Food" with 3 lists gets the header "Food (3)".
                return s + " (" + l.Count + ")";
            };

            groupListViewer.GetGroupNameFunc = delegate(Object o)
            {
                return ((ItemList)o).category;
            };

            // Assigned last so that both delegates are in place when the rows are built.
            groupListViewer.ItemsSource = db.lists;
        }

        public void addElement()
        {
            GlobalVars.curList = new ItemList();
            // New lists start in the first category; an empty category list would throw.
            GlobalVars.curList.category = db.categories[0];
            GlobalVars.curMode = GlobalVars.PageMode.PM_NEW;
            GlobalVars.curDB = db;
            
            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/NewListPage2.xaml", UriKind.Relative));
        }

        private void MenuItemInfo_Click(object sender, RoutedEventArgs e)
        {

            Microsoft.Phone.Controls.MenuItem mi = sender as Microsoft.Phone.Controls.MenuItem;

            String header = mi.Header.ToString();
            ItemList il = (ItemList)((GroupedListBox.GroupedListItem)(sender as FrameworkElement).DataContext).Item;
            
            // Menu entries are told apart by comparing their header text with the localized
            // strings ID67 (delete) and ID66 (edit), so the menu labels must use those same
            // resources.
            if (header == App.rm.GetString("ID67"))
            {
                if (MessageBox.Show("", App.rm.GetString("ID60"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    try
                    {
                        this.db.lists.Remove(il);

                        // Reassigning the source regroups the rows before the database is saved.
                        this.groupListViewer.ItemsSource = this.db.lists;
                        this.db.save();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error. Data not deleted!");
                    }
                }
            }

            if (header == App.rm.GetString("ID66"))
            {
                GlobalVars.curList = il;
                GlobalVars.curDB = this.db;
                GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;
                ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/ShowListPage.xaml", UriKind.Relative));
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            FrameworkElement fe = sender as FrameworkElement;
            

            if (fe != null)
            {
                ItemList il = (ItemList)((GroupedListBox.GroupedListItem)fe.DataContext).Item;

                GlobalVars.curList = il;
                GlobalVars.curDB = this.db;
                GlobalVars.curMode = GlobalVars.PageMode.PM_VIEW;
                ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/ShowListPage.xaml", UriKind.Relative));

            }
        }
    }
}
