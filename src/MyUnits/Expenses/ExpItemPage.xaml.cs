/*
 * Edits the single expense item in GlobalVars.curExpItem, in the new or edit mode that the list
 * page sets in GlobalVars.curMode before navigating here. The Loaded handler binds the page to
 * that item and picks one of two app bars by mode. Tapping the image opens the photo chooser; the
 * chosen photo is saved under a time-based file name, and the item's photoURL points to it. Save
 * pushes any pending text box edit into the binding, adds or replaces the item in
 * GlobalVars.curExpList, stamps lastDate and persists; cancel removes photo files this page made.
 * Both then go back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using MyUnits.Utils;
using MyUnits.DataModel;

namespace MyUnits.Expenses
{
    public partial class ExpItemPage : PhoneApplicationPage
    {
        /// <summary>
        /// Becomes true once a photo is picked on this page instance, which marks the file in
        /// photoURL as one this page created; cancel and a second pick then delete that file.
        /// </summary>
        private bool isPhotoChanged;

        PhotoChooserTask photoChooserTask;

        public ExpItemPage()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(ExpItemPage_Loaded);

            photoChooserTask = new PhotoChooserTask();
            photoChooserTask.Completed += new EventHandler<PhotoResult>(photoChooserTask_Completed);
            // ShowCamera lets the user take a new picture as well as pick one from the library.
            photoChooserTask.ShowCamera = true;

            // Uses the thread's culture for the page so that bound dates and numbers follow the
            // user's regional format.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
        }


        void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            if (e.ChosenPhoto == null) return;

            // An item that already got a photo during this visit (any photo of a new item) gets a
            // new one, so the earlier file is deleted first.
            if ((GlobalVars.curMode == GlobalVars.PageMode.PM_NEW || isPhotoChanged) && GlobalVars.curExpItem.photoURL != null) Helpers.deleteFile(GlobalVars.curExpItem.photoURL);

            // With a tick count of 12345 the name is "i12345.jpg", so each pick gets its own file
            // name from the current time.
            String name = 'i' + DateTime.Now.Ticks.ToString() +".jpg";
            
            Helpers.SaveImage(name, e.ChosenPhoto);

            // Set only after the save succeeds, so a failed save leaves cancel's check unchanged.
            isPhotoChanged = true;
            GlobalVars.curExpItem.photoURL = name;
            photoImage.Source = Helpers.LoadImage(name);
        }

        void ExpItemPage_Loaded(object sender, RoutedEventArgs e)
        {
            listNameText.Text = GlobalVars.curExpList.name;

            CategoryList.ItemsSource = GlobalVars.expenses.categories;

            this.DataContext = GlobalVars.curExpItem;
            // An empty photoURL means the item has no photo, so no image is loaded.
            if (GlobalVars.curExpItem.photoURL != "") photoImage.Source = Helpers.LoadImage(GlobalVars.curExpItem.photoURL);

            // Edit and new mode use different app bars from the page resources, AppBar0 for edit
            // and AppBar1 for new.
            if (GlobalVars.curMode == GlobalVars.PageMode.PM_EDIT)
            {
                ApplicationBar = (ApplicationBar)Resources["AppBar0"];
            }
            else
            {
                ApplicationBar = (ApplicationBar)Resources["AppBar1"];
            }
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
            photoChooserTask.Show();
        }

        private void cancelClick(object sender, EventArgs e)
        {
            // A new item was never stored, so any photo it has is removed; an edited item loses
            // only a photo picked during this visit.
            if ((GlobalVars.curMode ==  GlobalVars.PageMode.PM_NEW && GlobalVars.curExpItem.photoURL != "") || isPhotoChanged)
                Helpers.deleteFile(GlobalVars.curExpItem.photoURL);

            NavigationService.GoBack();
            return;
        }

        private void saveClick(object sender, EventArgs e)
        {
            try
            {
                // ugly workaround for databinding problems (bindings are not updated since keyboard is not closed)
                var focus = FocusManager.GetFocusedElement();

                if (focus != null && focus is TextBox)
                {
                    var be = (focus as TextBox).GetBindingExpression(TextBox.TextProperty);
                    be.UpdateSource();
                }

                if (GlobalVars.curMode == GlobalVars.PageMode.PM_NEW)
                {
                    // The currency of a new item is stored so that addClick on the list page
                    // offers it as the default next time.
                    GlobalVars.curExpList.items.Add(GlobalVars.curExpItem);
                    Voyager.Utils.AppSettings.StoreSetting(GlobalVars.SETTINGS_LAST_CURRENCY, GlobalVars.curExpItem.currency);
                }

                if (GlobalVars.curMode == GlobalVars.PageMode.PM_EDIT)
                {
                    // curExpItemIdx was set by the list page from IndexOf, so the edited object
                    // replaces the entry it came from.
                    GlobalVars.curExpList.items[GlobalVars.curExpItemIdx] = GlobalVars.curExpItem;
                }
                // "g" is the culture's short date plus short time pattern.
                GlobalVars.curExpList.lastDate = DateTime.Now.ToString("g");
                StorageHelper.saveExpenses();

            }
            catch (Exception exc)
            {
                // On failure the error is logged and shown, and the page still goes back.
                D.e(exc);
                MessageBox.Show(App.rm.GetString("ID62"));
            }
            NavigationService.GoBack();
            return;
        }

    }
}
