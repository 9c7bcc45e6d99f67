/*
 * Page for adding a new entry to the catalog library. It binds GlobalVars.curItem for editing and
 * offers its item types as categories. On add it stores the entry in curDB.librarry, re-sorts,
 * saves and returns; cancel drops the entry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace MyUnits.Pages {
    public partial class AddItemToCatalogPage : PhoneApplicationPage {
        public AddItemToCatalogPage() {
            InitializeComponent();
            this.Loaded += AddItemToCatalogPage_Loaded;
        }

        private void AddItemToCatalogPage_Loaded(object sender, RoutedEventArgs e) {
            CategoryList.ItemsSource = GlobalVars.curDB.itemTypes;
            DataContext = GlobalVars.curItem;
        }
        private void AddCatalogu_Click(object sender, EventArgs e) {
            // App bar buttons take no focus: the name being typed reaches the item first.
            TextBox tBox = FocusManager.GetFocusedElement() as TextBox;
            if (tBox != null)
                tBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The library is rebuilt as a new sorted list keyed by category, four spaces, then
            // name, the same key ShowListPage uses. For example, "Food    Apple" sorts before
            // "Food    Bread".
            GlobalVars.curDB.librarry.Add(GlobalVars.curItem);
            GlobalVars.curDB.librarry = GlobalVars.curDB.librarry.OrderBy((i) => i.category + "    " + i.name).ToList();
            GlobalVars.curDB.save();
            NavigationService.GoBack();
        }
        private void Cancel_Click(object sender, EventArgs e) {
            // Clearing curItem means that when ShowListPage reloads in catalog mode no library
            // entry matches it, so nothing comes back pre-checked.
            GlobalVars.curItem = null;
            NavigationService.GoBack();
        }
    }
}
