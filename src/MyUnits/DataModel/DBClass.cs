/*
 * Holds one checklist store: the category and item-type names, the user's lists, and a library of
 * template items. StorageHelper.readDB creates or loads an instance and sets fileName, which save
 * needs. save writes the whole object through StorageHelper.saveDB and then recomputes each list's
 * display header. The static test method builds a fixed sample that touches no storage.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using Voyager.Utils;
using C1.Phone.Excel;
using System.Windows.Resources;
using System.Collections.ObjectModel;

namespace MyUnits.DataModel
{
    public class DBClass
    {

        /// <summary>
        /// Set by readDB after every load, whether the data came from storage or from the workbook;
        /// save passes it as the storage key.
        /// </summary>
        [IgnoreDataMember]
        public string fileName;
        /// <summary>
        /// Also set by readDB on both paths, to the workbook path the store was or would be seeded
        /// from.
        /// </summary>
        [IgnoreDataMember]
        public string xlsFileName;

        public List<string> categories{ get; set; }
        public List<string> itemTypes{ get; set; }
        public ObservableCollection<ItemList> lists{ get; set; }
        public List<Item> librarry { get; set; }

        /// <summary>
        /// Only lists[0] receives items. The other three keep the empty list from ItemList's
        /// constructor, so their headers read "name (0/0)".
        /// </summary>
        static internal DBClass test() 
        {
            DBClass db = new DBClass();
            db.categories = new List<string>();
            db.categories.Add("111");
            db.categories.Add("222");
            db.itemTypes = new List<string>();
            db.itemTypes.Add("000");
            db.itemTypes.Add("999");

            db.lists = new ObservableCollection<ItemList>();
            db.lists.Add(new ItemList { name = "aaa", category = "111" });
            db.lists.Add(new ItemList { name = "aa1", category = "111" });
            db.lists.Add(new ItemList { name = "aa2", category = "111" });
            db.lists.Add(new ItemList { name = "aa3", category = "222" });


            db.lists[0].items = new List<Item>();
            db.lists[0].items.Add(new Item() { name = "bb1", category = "000" });
            db.lists[0].items.Add(new Item() { name = "bb2", category = "000" });
            db.lists[0].items.Add(new Item() { name = "bb3", category = "000", isChecked = true });
            db.lists[0].items.Add(new Item() { name = "bb4", category = "000" });
            db.lists[0].items.Add(new Item() { name = "bb5", category = "999" });
            db.lists[0].items.Add(new Item() { name = "bb6", category = "999" });

            return db;
        }
        

        public DBClass() 
        {
            categories = new List<string>();
            itemTypes = new List<string>();
            lists = new ObservableCollection<ItemList>();
            librarry = new List<Item>();
        }

        /// <summary>
        /// Writes "name (checked/total)" into each list's nameFormatted. With the sample from test,
        /// list "aaa" has six items and only bb3 is checked, giving "aaa (1/6)".
        /// </summary>
        public void refreshListHeaders() 
        {
            foreach (ItemList l in lists) 
            {
                int cnt = l.items.Count(i => i.isChecked);
                l.nameFormatted = l.name + " (" + cnt + "/" + l.items.Count + ")";
                
            }
        }

        public void save() 
        {
            // Headers are recomputed after the write, so the display text matches the state just
            // saved.
            StorageHelper.saveDB(this, this.fileName);
            refreshListHeaders();
        }
    }
}
