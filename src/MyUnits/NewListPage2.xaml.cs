/*
 * Page for adding the list held in GlobalVars.curList to GlobalVars.curDB, optionally seeded with
 * copies of the items of existing lists the user ticks. On load it binds the category picker and
 * the list fields, then shows every existing list grouped by category, each wrapped with an
 * unticked flag. Add commits any pending text edit, builds the item set from the ticked lists,
 * saves the database and moves on to the list view in edit mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyUnits.DataModel;
using MyUnits.Utils;
using MyUnits.PackTemplate;

namespace MyUnits
{
    public partial class NewListPage2 : PhoneApplicationPage
    {
        /// <summary>
        /// Pairs a ticked flag (First) with an existing list (Second). It is rebuilt on every
        /// Loaded, so all ticks start cleared.
        /// </summary>
        private List<Tuple<Boolean, ItemList>> basedOnList;
        public NewListPage2()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NewListPage_Loaded);
        }

        private PackTemplateCatalog packTemplCat
        {
            get; set;
        }

        // Load data for the ViewModel Items
        private void NewListPage_Loaded(object sender, RoutedEventArgs e)
        {

            CategoryList.ItemsSource = GlobalVars.curDB.categories;

            DataContext = GlobalVars.curList;

            // Groups the rows by the category of the wrapped list.
            groupListViewer.GetGroupNameFunc = delegate(object o)
            {
                return ((Tuple<Boolean, DataModel.ItemList>)o).Second.category;
            };
            basedOnList = new List<Tuple<Boolean, ItemList>>();

            foreach (ItemList lst in GlobalVars.curDB.lists)
            {
                basedOnList.Add(new Tuple<Boolean, ItemList>(false, lst));
            }

            groupListViewer.ItemsSource = basedOnList;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ListNameTextBox_KeyUp_2(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Focus();
            }
        }

        private void Add_Click(object sender, EventArgs e)
        {
            // A TextBox binding normally writes back only when the box loses focus, and an app bar
            // tap does not take focus. The pending text is therefore pushed into curList before
            // saving.
            object focusObj = FocusManager.GetFocusedElement();
            if (focusObj != null && focusObj is TextBox)
            {
                TextBox tBox = focusObj as TextBox;
                BindingExpression be = tBox.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
            }

            // Replaces any items curList already held. For example, ticking two lists of 3 and 2
            // items gives 5 copies in the order of basedOnList.
            GlobalVars.curList.items = new List<Item>();
            foreach (Tuple<bool, ItemList> basedOn in basedOnList)
            {
                if (basedOn.First)
                {
                    foreach (Item itm in basedOn.Second.items)
                    {
                        GlobalVars.curList.items.Add(itm.clone());
                    }
                }
            }
            // The unchecking is done on the objects returned by clone(), after all copying, so the
            // new list starts with nothing checked.
            foreach (Item itm in GlobalVars.curList.items)
            {
                itm.isChecked = false;
            }
            GlobalVars.curDB.lists.Add(GlobalVars.curList);
            GlobalVars.curDB.save();
            // The list now exists in the database, so the next page opens it in edit mode;
            // removeBack=true is passed in the query string.
            GlobalVars.curMode = GlobalVars.PageMode.PM_EDIT;
            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/ShowListPage.xaml?removeBack=true", UriKind.Relative)); 
        }

       

    }
}
