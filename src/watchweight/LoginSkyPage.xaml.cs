/*
 * Exports the current expense list to SkyDrive once the user signs in. It finds or creates a top
 * folder, then a subfolder named after the list, uploads a spreadsheet of the list's items and
 * then uploads each item's photo one at a time. Control moves through asynchronous Live Connect
 * callbacks: the sign-in handler starts CheckAlbum, whose listing callback calls CreateFolder,
 * CheckAlbum again or MakeExport, and each finished upload starts the next one. The fields albumID
 * and listAlbumID stay empty until known and decide which step each callback takes, while
 * curExportLine tracks whose photo is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Live;
using Microsoft.Live.Controls;
using System.IO;
using Newtonsoft.Json.Linq;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using MyUnits;
using C1.Phone.Excel;
using System.Resources;
using watchweight;

namespace watchweight
{
    public partial class LoginSkyPage : PhoneApplicationPage
    {
        private ResourceManager rm;
        /// <summary>
        /// Static, so the signed-in session is shared by every instance of this page; the sign-in
        /// handler sets it and every LiveConnectClient here is built from it.
        /// </summary>
        public static LiveConnectSession Session;
        /// <summary>
        /// Holds the saved workbook bytes that MakeExport hands to the spreadsheet upload.
        /// </summary>
        private MemoryStream stream;
        private string SKY_FOLDER = "TravelExpenses";
        /// <summary>
        /// Id of the SKY_FOLDER folder; while empty, CheckAlbum lists the root and CreateFolder
        /// creates the top folder.
        /// </summary>
        private string albumID = "";
        /// <summary>
        /// Id of the subfolder named after the current list; every upload, spreadsheet and photos
        /// alike, goes into it.
        /// </summary>
        private string listAlbumID = "";

        private string CHECK_ALBUM_ERROR = "CHECK_ALBUM_ERROR";string CHECK_ALBUM_STATUS = "CHECK_ALBUM_STATUS";
        private string UPLOAD_ERROR = "UPLOAD_ERROR";string CREATE_FOLDER_STATUS = "CREATE_FOLDER_STATUS";
        private string SESSION_ERROR = "SESSION_ERROR";string SIGN_IN = "SIGN_IN";
        private string EXPORT_STATUS = "EXPORT_STATUS";private string UPLOAD_SUCCESS = "UPLOAD_SUCCESS";

        /// <summary>
        /// Stays -1 while the spreadsheet uploads, then holds the index of the item whose photo is
        /// uploading.
        /// </summary>
        private int curExportLine = -1;

        public LoginSkyPage()
        {
            rm = App.rm;
            // Localized strings replace the field defaults; UPLOAD_ERROR and SESSION_ERROR both
            // read key ID107.
            CHECK_ALBUM_ERROR = rm.GetString("ID106");
            CHECK_ALBUM_STATUS = rm.GetString("ID101");
            UPLOAD_ERROR = rm.GetString("ID107");
            CREATE_FOLDER_STATUS = rm.GetString("ID103");
            SESSION_ERROR = rm.GetString("ID107");
            EXPORT_STATUS = rm.GetString("ID102");
            UPLOAD_SUCCESS = rm.GetString("ID105");
            SIGN_IN = rm.GetString("ID104");
            InitializeComponent();
            // Comes after InitializeComponent because the named text controls exist only once it
            // has run.
            ApplicationTitle.Text = rm.GetString("ID1");
            PageTitle.Text = rm.GetString("ID100");
        }


        /// <summary>
        /// Lists the root when albumID is empty, otherwise the top folder's contents;
        /// clientDataFetch_GetCompleted handles the result.
        /// </summary>
        private void CheckAlbum()
        {
            if (Session == null)
            {
                System.Windows.MessageBox.Show(CHECK_ALBUM_ERROR);
                Waiting.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            statusText.Text = CHECK_ALBUM_STATUS;
            Waiting.Visibility = System.Windows.Visibility.Visible;
            LiveConnectClient client = new LiveConnectClient(Session);
            client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(clientDataFetch_GetCompleted);
            if (albumID == "")
            {
                client.GetAsync("/me/skydrive/files");
            }
            else
            {
                client.GetAsync(albumID + "/files");
            }
        }

        private void clientDataFetch_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            if (e.Error == null)
            {

                var data = (List<object>)e.Result["data"];

                // Tells the callback which listing it received, because both listings arrive at
                // this same handler.
                bool isRootListing = true;

                if (albumID != "") isRootListing = false;

                foreach (IDictionary<string, object> content in data)
                {
                    SkyDriveContent entry = new SkyDriveContent();
                    entry.Name = (string)content["name"];
                    if (entry.Name == SKY_FOLDER) 
                    { albumID = (string)content["id"]; }
                    // The list folder is matched only inside the top folder, so an item at the
                    // root with the list's name is ignored.
                    if (!isRootListing && entry.Name == GlobalVars.curExpList.name) 
                    { listAlbumID = (string)content["id"]; }
                }

                // First run with nothing present: the root listing finds no top folder, so
                // CreateFolder makes it and its callback runs CheckAlbum. That listing lacks the
                // list folder, so CreateFolder makes the subfolder and MakeExport follows. If the
                // top folder already exists, the root listing only fills albumID, so CheckAlbum
                // runs again to look inside it.
                if ((albumID == "") || (listAlbumID == ""))
                {
                    if (albumID == "") { CreateFolder(); }
                    else
                    {
                        if (isRootListing)
                        {
                            CheckAlbum();
                        }
                        else
                        {
                            CreateFolder();
                        }
                    }
                    return;
                }

                //file already existed - meaning no need to create Album, continue to make Excel file and upload

                MakeExport();
            }
            else
            {
                System.Windows.MessageBox.Show("Error calling API: " + e.Error.ToString());
                Waiting.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void MakeExport()
        {
            // Resets the index so the photo chain after the spreadsheet upload begins at item 0.
            curExportLine = -1;
            statusText.Text = EXPORT_STATUS;
            LiveConnectClient client = new LiveConnectClient(Session);
            client.UploadCompleted += new EventHandler<LiveOperationCompletedEventArgs>(uploadClient_UploadCompleted);

            C1XLBook book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];

            sheet[0, 0].Value = "Name";
            sheet[0, 1].Value = "Date";
            sheet[0, 2].Value = "Category";
            sheet[0, 3].Value = "Value";
            sheet[0, 4].Value = "Currency";
            sheet[0, 5].Value = "Document";

            XLStyle hstyle = new XLStyle(book);
            hstyle.BackColor = System.Windows.Media.Colors.Yellow;

            for (int i = 0; i < 6; i++)
            {
                sheet[0, i].Style = hstyle;
            }

            // Item rows start at 1 because row 0 holds the six headers.
            int curLine = 1;
            foreach (MyUnits.DataModel.ExpenseItem item in GlobalVars.curExpList.items)
            {
                sheet[curLine, 0].Value = item.name;
                sheet[curLine, 1].Value = item.date;
                sheet[curLine, 2].Value = item.category;
                sheet[curLine, 3].Value = item.value.ToString();
                sheet[curLine, 4].Value = item.currency;
                if (item.photoURL != "")
                {
                    // Example: "Taxi #2: airport" becomes "Taxi_N2_airport.jpg". The same rule
                    // builds the uploaded photo names, so this column names the matching file.
                    sheet[curLine, 5].Value = item.name.Replace(".", "").Replace(",", "").Replace(":", "").Replace(";", "").Replace(" ", "_").Replace("$", "").Replace("#", "N") + ".jpg";
                }
                curLine++;
            }

            stream = new System.IO.MemoryStream();
            book.Save(stream);
            stream.Flush();
            // Save leaves the stream at its end, so it is rewound for the upload to read from the
            // start.
            stream.Seek(0, SeekOrigin.Begin);
            // The user state is null, so the completion handler disposes nothing after the
            // spreadsheet upload.
            client.UploadAsync(listAlbumID, "export.xlsx", stream, OverwriteOption.Overwrite, null);
        }

        /// <summary>
        /// Handles completion of both the spreadsheet and every photo. On success it starts the
        /// next photo upload and returns, chaining the photos one after another. Once no items
        /// remain it shows success and goes back to the main page.
        /// </summary>
        private void uploadClient_UploadCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            // A photo's upload carries its file stream, which is closed now that it is done.
            if (e.UserState != null) ((IDisposable)e.UserState).Dispose();
            if (e.Error == null)
            {
                // Skips items with no photo and items whose file fails to open, stopping at the
                // first photo that can be sent.
                while (curExportLine < GlobalVars.curExpList.items.Count)
                {
                    curExportLine++;
                    if (curExportLine >= GlobalVars.curExpList.items.Count) break;
                    if (GlobalVars.curExpList.items[curExportLine].photoURL != "")
                    {
                        try
                        {
                            IsolatedStorageFileStream isfs;
                            // Only the store is disposed here; the opened file stream stays open
                            // until the upload finishes.
                            using (IsolatedStorageFile ssf = IsolatedStorageFile.GetUserStoreForApplication())
                                isfs = ssf.OpenFile(GlobalVars.curExpList.items[curExportLine].photoURL, FileMode.Open, FileAccess.Read);
                            if (isfs != null)
                            {
                                LiveConnectClient client = new LiveConnectClient(Session);
                                client.UploadCompleted += new EventHandler<LiveOperationCompletedEventArgs>(uploadClient_UploadCompleted);
                                string name = GlobalVars.curExpList.items[curExportLine].name.Replace(".", "").Replace(",", "").Replace(":", "").Replace(";", "").Replace(" ", "_").Replace("$", "").Replace("#", "N") + ".jpg";
                                stream.Seek(0, SeekOrigin.Begin);
                                // The file stream is passed as user state so the next completion
                                // call disposes it.
                                client.UploadAsync(listAlbumID, name, isfs, OverwriteOption.Overwrite, isfs);
                                return;
                            }
                        }
                        catch (Exception er)
                        {
                            // The failure is logged and the loop moves on to the next item, so one
                            // bad photo does not stop the export.
                            D.e(er);
                        }
                    }
                }
                // Reached once the index has passed the last item.
                System.Windows.MessageBox.Show(UPLOAD_SUCCESS);
                this.NavigationService.Navigate(new System.Uri("/MainPage.xaml", UriKind.Relative));
            }
            else
            {
                System.Windows.MessageBox.Show("Error calling API: " + e.Error.ToString());
                Waiting.Visibility = System.Windows.Visibility.Collapsed;
            }

        }


        /// <summary>
        /// Creates the top SKY_FOLDER through "me/albums" while albumID is empty; otherwise creates
        /// a folder named after the list inside albumID.
        /// </summary>
        private void CreateFolder()
        {
            statusText.Text = CREATE_FOLDER_STATUS;
            Dictionary<string, object> Content = new Dictionary<string, object>();
            if (albumID == "")
            {
                Content.Add("name", SKY_FOLDER);
            }
            else
            {
                Content.Add("name", GlobalVars.curExpList.name);
            }
            LiveConnectClient client = new LiveConnectClient(Session);
            client.PostCompleted += new EventHandler<LiveOperationCompletedEventArgs>(CreateFolder_Completed);
            if (albumID == "")
            {
                client.PostAsync("me/albums", Content);
            }
            else
            {
                client.PostAsync(albumID, Content);
            }
        }

        /// <summary>
        /// Reads the new folder's id from the raw JSON, then either lists the new top folder or
        /// goes straight to the export.
        /// </summary>
        private void CreateFolder_Completed(object sender, LiveOperationCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                JObject result = JObject.Parse(e.RawResult);

                if (albumID == "")
                {
                    albumID = (string)result["id"];
                    CheckAlbum();
                }
                else
                {
                    listAlbumID = (string)result["id"];
                    MakeExport();
                }

            }
            else
            {
                System.Windows.MessageBox.Show("Error calling API: " + e.Error.ToString());
                Waiting.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only a non-null, connected session starts the export; a null session shows the sign-in
        /// prompt instead.
        /// </summary>
        private void signInButton1_SessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
        {
            if ((e.Session != null) && (e.Status == LiveConnectSessionStatus.Connected))
            {
                Session = e.Session;
                CheckAlbum();
            }
            if (e.Session == null)
                statusText.Text = SIGN_IN;
        }

        /// <summary>
        /// Only Name is filled while scanning a listing, and it is used to compare against the
        /// folder names.
        /// </summary>
        public class SkyDriveContent
        {
            public string Name
            {
                get;
                set;
            }
            public string ID
            {
                get;
                set;
            }
        }
    }
}
