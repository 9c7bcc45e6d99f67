/*
 * One page class serves three list modes, fixed from GlobalVars.curMode at construction: viewing
 * the current list with check counts, editing it to delete items, and picking catalog library
 * items to add. loadData fills the grouped list, app bar and title for the mode; bNeedReload
 * limits it to one run per visit, and navigating away re-arms it. Add opens another instance in
 * catalog mode, whose Save copies checked library items into GlobalVars.curList. New opens
 * AddItemToCatalogPage. Changes persist through GlobalVars.curDB.save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyUnits.Converters;
using MyUnits.DataModel;
using Microsoft.Phone.Shell;
using System.ComponentModel;

namespace MyUnits {
    public partial class ShowListPage : PhoneApplicationPage {
        /// <summary>
        /// Clones of curList.items in the same order, so index i here matches index i in the list
        /// and checking a clone leaves the original untouched.
        /// </summary>
        private List<Item> itemsToDel;
        /// <summary>
        /// Captured once, so when Add_Click switches the global to catalog mode this instance keeps
        /// its own mode.
        /// </summary>
        private GlobalVars.PageMode curMode;
        bool bNeedReload = true;

        public ShowListPage() {
            InitializeComponent();
            curMode = GlobalVars.curMode;
            this.Loaded += ShowListPage_Loaded;
        }
        private void ShowListPage_Loaded(object sender, RoutedEventArgs e) {
            groupListViewer.GetGroupNameFunc = (o) => {
                return ((Item)o).category;
            };
            loadData();
        }

        private void loadData() {
            if (!bNeedReload)
                return;
            if (curMode == GlobalVars.PageMode.PM_VIEW) {
                // Group headers show checked/total counts. For example, group "Tools" with 5
                // items, 2 of them checked, reads "Tools (2/5)".
                groupListViewer.FormatGroupNameFunc = (s, l) => {
                    int count = 0;
                    foreach (var v in l) {
                        if (((Item)v).isChecked)
                            count++;
                    }
                    return s + " (" +count +"/"+l.Count +")";
                };
            } else {
                groupListViewer.FormatGroupNameFunc = null;
            }
            if (curMode == GlobalVars.PageMode.PM_CATALOG) {
                List<Item> diffList = new List<Item>();
                foreach (var item in GlobalVars.curDB.librarry) {
                    // Only the entry just created by AddItemToCatalogPage starts checked; all
                    // others are cleared.
                    if (GlobalVars.curItem == item)
                        item.isChecked = true;
                    else
                        item.isChecked = false;
                    // Library entries already in the current list, matched by name and category,
                    // are left out of the catalog view.
                    if (GlobalVars.curList.items.FirstOrDefault(it => it.name == item.name && it.category == item.category) == null)
                        diffList.Add(item);
                }
                groupListViewer.ItemsSource = diffList;
            }
            if (curMode == GlobalVars.PageMode.PM_EDIT) {
                itemsToDel = new List<Item>();
                foreach (var item in GlobalVars.curList.items) {
                    // Each clone starts unchecked, so checks in edit mode only mark items for
                    // deletion.
                    itemsToDel.Add(item.clone());
                }
                foreach (var item2 in itemsToDel) {
                    item2.isChecked = false;
                }
                groupListViewer.ItemsSource = itemsToDel;
            }
            if (curMode == GlobalVars.PageMode.PM_VIEW)
                groupListViewer.ItemsSource = GlobalVars.curList.items;
            if (curMode == GlobalVars.PageMode.PM_VIEW)
                this.ApplicationBar = (ApplicationBar)Resources["AppBar0"];
            if (curMode == GlobalVars.PageMode.PM_EDIT)
                this.ApplicationBar = (ApplicationBar)Resources["AppBar1"];
            if (curMode == GlobalVars.PageMode.PM_CATALOG)
                this.ApplicationBar = (ApplicationBar)Resources["AppBar2"];
            if (curMode == GlobalVars.PageMode.PM_CATALOG)
                PageTitle.Text = App.rm.GetString("ID55");
            if (curMode == GlobalVars.PageMode.PM_VIEW)
                PageTitle.Text = App.rm.GetString("ID52");
            if (curMode == GlobalVars.PageMode.PM_EDIT)
                PageTitle.Text = App.rm.GetString("ID56");
            bNeedReload = false;
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e) {
            base.OnNavigatedFrom(e);
            bNeedReload = true;
        }
        protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            // With "removeBack" in the query, the previous back entry is dropped, but only while
            // more than one entry remains.
            if (NavigationContext.QueryString.ContainsKey("removeBack")
                && NavigationService.BackStack.Count() > 1)
                NavigationService.RemoveBackEntry();
            loadData();
            // The shared converter colors checked items red when checks mean add or delete, and
            // green in view mode.
            if (curMode == GlobalVars.PageMode.PM_CATALOG || curMode == GlobalVars.PageMode.PM_EDIT)
                SelectColorConverter.SelectColor = System.Windows.Media.Colors.Red;
            else
                SelectColorConverter.SelectColor = System.Windows.Media.Colors.Green;
        }
        protected override void OnBackKeyPress(CancelEventArgs e) {
            // StorageHelper.loadAll is called before the page leaves through the back key.
            StorageHelper.loadAll();
            base.OnBackKeyPress(e);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                Item item = (Item)((GroupedListBox.GroupedListItem)((sender as TextBlock).DataContext)).Item;
                item.isChecked = !item.isChecked;
                // The rebuild is queued on the dispatcher, so it runs after this input handler
                // returns.
                Dispatcher.BeginInvoke(() => groupListViewer.rebuildItemsSource());
            } catch (Exception excep) {
                D.e(excep);
            }
        }

        private void Update_Click(object sender, EventArgs e) {
            try {
                GlobalVars.curDB.save();
                NavigationService.GoBack();
            } catch (Exception excep) {
                D.e(excep);
            }
        }
        private void Add_Click(object sender, EventArgs e) {
            try {
                GlobalVars.curMode = GlobalVars.PageMode.PM_CATALOG;
                (Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame).Navigate(
                    new Uri("/ShowListPage.xaml?mode=catalog", UriKind.Relative));
            } catch (Exception excep) {
                D.e(excep);
            }
        }
        private void Delete_Click(object sender, EventArgs e) {
            try {
                // The loop runs backwards so a removal never shifts an index not yet visited. For
                // example, with [a, b, c] and b, c checked, index 2 goes first, then index 1.
                for (int i = itemsToDel.Count - 1; i >= 0; --i) {
                    if (itemsToDel[i].isChecked)
                        GlobalVars.curList.items.RemoveAt(i);
                }
                GlobalVars.curDB.save();
                // Forcing a reload rebuilds itemsToDel from the shortened list, so indices line up
                // again.
                bNeedReload = true;
                loadData();
            } catch (Exception excep) {
                D.e(excep);
            }
        }
        private void New_Click(object sender, EventArgs e) {
            try {
                GlobalVars.curItem = new Item();
                // The new item defaults to the first item type. An empty itemTypes list throws
                // here, and D.e receives the exception.
                GlobalVars.curItem.category = GlobalVars.curDB.itemTypes[0];
                (Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame).Navigate(
                    new Uri("/Pages/AddItemToCatalogPage.xaml", UriKind.Relative));
            } catch (Exception excep) {
                D.e(excep);
            }
        }
        private void Save_Click(object sender, EventArgs e) {
            try {
                foreach (Item item in GlobalVars.curDB.librarry) {
                    if (item.isChecked) {
                        // Only checked library items not already in the list, matched by category
                        // and name, are added, as clones.
                        var i = GlobalVars.curList.items.FirstOrDefault(v => (v.category == item.category && v.name == item.name));
                        if (i == null)
                            GlobalVars.curList.items.Add(item.clone());
                    }
                }
                // The list is re-sorted by the same category-then-name key that
                // AddItemToCatalogPage uses.
                GlobalVars.curList.items = GlobalVars.curList.items.OrderBy((i) => i.category + "    " + i.name).ToList();
                GlobalVars.curDB.save();
                NavigationService.GoBack();
            } catch (Exception excep) {
                D.e(excep);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            // Rebuilding after the click lets the view-mode group counts reflect the new check
            // state.
            Dispatcher.BeginInvoke(() => {
                groupListViewer.rebuildItemsSource();
            });
        }

    }
}
