using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using C1.Phone.Excel;
using ExchangeRateService;

using Coding4Fun.Toolkit.Controls;
using Voyager.Utils;

using MyUnits.DataModel;

using WorldTime;

namespace MyUnits
{
    public class StorageHelper
    {
        /// <summary>
        /// Returns a one-digit sort prefix that puts continents in this fixed order rather than
        /// alphabetically. Any other name, including an empty one, gets "8" and sorts last. Because
        /// every prefix is one character, joining it to a name sorts by continent first, then by
        /// name.
        /// </summary>
        static public string ContinentWeight(string s) 
        {                       
            if (s=="Europe")            return "1";
            if (s=="Asia")              return "2";
            if (s=="North America")     return "3";
            if (s=="Oceania")           return "4";
            if (s=="South America")     return "5";
            if (s=="Africa")            return "6";
            if (s=="Caribbean")         return "7";
            
            return "8";
        }
        
        static public void saveCountries() 
        {
            SerializeHelper<List<Info.Country>>.saveElement(GlobalVars.countryList, "countriesdb");
        }

        static public void loadCountries() 
        {
            List<Info.Country> _countryList = SerializeHelper<List<Info.Country>>.loadElement("countriesdb");
            bool initial_data = false;
            if (_countryList == null)
            {
                // Only when nothing is stored: each data row of the first sheet becomes one
                // country.
                C1XLBook book = new C1XLBook();
                StreamResourceInfo sri = App.GetResourceStream(new Uri(GlobalVars.AppName+"component/xlsx/countries.xlsx", UriKind.Relative));
                using (sri.Stream)
                    book.Load(sri.Stream);

                XLSheet sheet = book.Sheets[0];
                _countryList = new List<Info.Country>();
                // Row 0 is the header row and is skipped.
                int row = 1;
                
                initial_data = true;
                // Column 1 marks the end of the data: reading stops at the first missing or blank
                // cell there. No field is read from it.
                while (sheet.GetCell(row, 1) != null)
                {
                    if (sheet.GetCell(row, 1).Text.Trim() == "")
                        break;
                    Info.Country c = new Info.Country();
                    // Fields are read left to right starting at column 2, and i advances after
                    // each read. Inserting or removing one line shifts every later field by one
                    // column.
                    int i = 2;
                    // ComesAfterPurchase is false only when column 0 trims to "1"; a missing cell,
                    // null text or any other value gives true.
                    c.ComesAfterPurchase = (sheet.GetCell(row, 0) == null || sheet.GetCell(row, 0).Text == null || sheet.GetCell(row, 0).Text.Trim() != "1") ? true : false;
                    c.Name              = sheet.GetCell(row, i++).Text.Trim();
                    c.Continent         = sheet.GetCell(row, i++).Text.Trim();                    
                    c.Capital           = sheet.GetCell(row, i++).Text.Trim();
                    c.CoordinatesDegree = sheet.GetCell(row, i++).Text.Trim();
                    c.GPSCapital        = sheet.GetCell(row, i++).Text.Trim();
                    c.Flag              = sheet.GetCell(row, i++).Text.Trim();
                    
                    c.FormOfGovernment  = sheet.GetCell(row, i++).Text.Trim();
                    c.Currency          = sheet.GetCell(row, i++).Text.Trim();
                    c.CurrencySym       = sheet.GetCell(row, i++).Text.Trim();
                    c.CurrencyName      = sheet.GetCell(row, i++).Text.Trim();
                    c.NotUsed           = sheet.GetCell(row, i++).Text.Trim();                    
                    c.Language          = sheet.GetCell(row, i++).Text.Trim();
                    
                    c.Population        = sheet.GetCell(row, i++).Text.Trim();
                    c.VisaEntry         = sheet.GetCell(row, i++).Text.Trim();
                    c.CallingCode       = sheet.GetCell(row, i++).Text.Trim();
                    c.Iso3166           = sheet.GetCell(row, i++).Text.Trim();
                    c.TimeZone          = sheet.GetCell(row, i++).Text.Trim();
                    
                    // When the fourth character is a space, the first four are replaced with
                    // "UTC". For example, "GMT +2" becomes "UTC+2". Length > 4 keeps the remainder
                    // non-empty.
                    if (c.TimeZone != "" && c.TimeZone.Length > 4 && c.TimeZone[3] == ' ')
                        c.TimeZone = "UTC" + c.TimeZone.Substring(4);


                    c.DST               = sheet.GetCell(row, i++).Text.Trim();
                    c.DSTStart          = sheet.GetCell(row, i++).Text.Trim();
                    c.DSTEnd            = sheet.GetCell(row, i++).Text.Trim();                    
                    c.SpeedLimit1       = sheet.GetCell(row, i++).Text.Trim();
                    c.SpeedLimit2       = sheet.GetCell(row, i++).Text.Trim();
                    c.SpeedLimit3       = sheet.GetCell(row, i++).Text.Trim();

                    c.Electricity       = sheet.GetCell(row, i++).Text.Trim();
                    
                    c.Gdp               = sheet.GetCell(row, i++).Text.Trim();
                    // i is incremented while the argument is evaluated, before Parse runs. A value
                    // that fails to parse leaves HumanDevelIndex at its default, and later columns
                    // stay aligned.
                    try { c.HumanDevelIndex = decimal.Parse(sheet.GetCell(row, i++).Text.Trim()); } catch (Exception) { }
                    
                    c.Area              = sheet.GetCell(row, i++).Text.Trim();
                    // Combines this later column, a slash and the value read earlier: "AB" here
                    // and "ABC" earlier give "AB/ABC".
                    c.Iso3166           = sheet.GetCell(row, i++).Text.Trim() + "/" + c.Iso3166;
                    c.CardDriveSide     = sheet.GetCell(row, i++).Text.Trim();
                    c.ElectricityHz     = sheet.GetCell(row, i++).Text.Trim();

                    c.NotUsed           = sheet.GetCell(row, i++).Text.Trim();
                    c.ElectricityPic    = sheet.GetCell(row, i++).Text.Trim();
                    c.ClimateZone       = sheet.GetCell(row, i++).Text.Trim();
                    c.ExternalLink      = sheet.GetCell(row, i++).Text.Trim();
                    c.UnitSystem        = sheet.GetCell(row, i++).Text.Trim();
                    
                    c.Note              = sheet.GetCell(row, i++).Text.Trim();
                    c.ItemType = "item"; c.InitialData = true;
                    _countryList.Add(c);
                    row++;
                }
            }
            // The key is the continent prefix plus the name, for example "1" plus a European
            // country's name. Europe therefore comes first, with its countries in alphabetical
            // order. This runs for stored lists as well as freshly built ones.
            _countryList = _countryList.OrderBy(x => ContinentWeight(x.Continent) + x.Name).ToList();
            // Headers saved by an earlier run are removed so they are not duplicated when headers
            // are rebuilt below. i advances only when nothing is removed.
            for (int i=0;i<_countryList.Count;) 
            {
                if (_countryList[i].ItemType == "header")
                    _countryList.RemoveAt(i);
                else
                    i++;
            }
            // Continents are collected in order of first appearance in the sorted list, which is
            // the order in which headers are inserted.
            List<string> conts = new List<string>();
            foreach (Info.Country c in _countryList) 
            {
                if (!conts.Contains(c.Continent))
                    conts.Add(c.Continent);
            }
            // i never moves back: for each continent it scans forward to that continent's first
            // country and inserts a header there. The header just inserted carries the previous
            // continent, so the next scan steps past it. Every continent in conts came from the
            // list, so each scan finds a match.
            for (int i = 0; conts.Count > 0; ) 
            {
                while (_countryList[i].Continent != conts[0]) i++;
                _countryList.Insert(i, new Info.Country() { ItemType = "header", InitialData = true, Continent = conts[0] });
                conts.RemoveAt(0);
            }
            GlobalVars.countryList = _countryList;
            // Only a list built from the workbook is written back. A loaded list is not saved
            // again, though its headers were rebuilt in memory.
            if (initial_data)
                StorageHelper.saveCountries();
        }

        /// <summary>
        /// On first run, each store gets two starter lists. The first takes library items at
        /// positions 0, 3, 6…, the second 1, 4, 7…, and positions 2, 5, 8… go to neither. With 7
        /// items, that is 3 and 2 items. Each list gets clones of the library items.
        /// </summary>
        static public void loadAll() 
        {
            // readDB sets init to true only when the store was built from the workbook, so the
            // starter lists are added once.
            bool init=false;
            GlobalVars.packDB = StorageHelper.readDB("packdb", GlobalVars.AppName+"component/xlsx/pack_multi.xlsx", out init);
            if (init) 
            {
                // Replaces the categories with two localized names, and each starter list takes
                // one of them as its category.
                GlobalVars.packDB.categories = new List<string>();
                GlobalVars.packDB.categories.Add(App.rm.GetString("ID73"));
                GlobalVars.packDB.categories.Add(App.rm.GetString("ID74"));
                DataModel.ItemList list = new DataModel.ItemList() { name = App.rm.GetString("ID75"), category = App.rm.GetString("ID73") };
                int cnt = 0;
                foreach (Item i in GlobalVars.packDB.librarry) 
                {
                    if (cnt % 3 == 0) 
                    {
                        list.items.Add(i.clone());
                    }
                    cnt++;
                }
                GlobalVars.packDB.lists.Add(list);
                list = new DataModel.ItemList() { name = App.rm.GetString("ID76"), category = App.rm.GetString("ID74") };
                cnt = 0;
                foreach (Item i in GlobalVars.packDB.librarry)
                {
                    if (cnt % 3 == 1)
                    {
                        list.items.Add(i.clone());
                    }
                    cnt++;
                }
                GlobalVars.packDB.lists.Add(list);
                // Works because readDB already set fileName; save also refreshes the headers.
                GlobalVars.packDB.save();
            }
            
            GlobalVars.todoDB = StorageHelper.readDB("tododb", GlobalVars.AppName+"component/xlsx/todo_multi.xlsx", out init);
            if (init)
            {
                GlobalVars.todoDB.categories = new List<string>();
                GlobalVars.todoDB.categories.Add(App.rm.GetString("ID73"));
                GlobalVars.todoDB.categories.Add(App.rm.GetString("ID74"));
                DataModel.ItemList list = new DataModel.ItemList() { name = App.rm.GetString("ID75"), category = App.rm.GetString("ID73") };
                int cnt = 0;
                foreach (Item i in GlobalVars.todoDB.librarry)
                {
                    if (cnt % 3 == 0)
                    {
                        list.items.Add(i.clone());
                    }
                    cnt++;
                }
                GlobalVars.todoDB.lists.Add(list);
                list = new DataModel.ItemList() { name = App.rm.GetString("ID76"), category = App.rm.GetString("ID74") };
                cnt = 0;
                foreach (Item i in GlobalVars.todoDB.librarry)
                {
                    if (cnt % 3 == 1)
                    {
                        list.items.Add(i.clone());
                    }
                    cnt++;
                }
                GlobalVars.todoDB.lists.Add(list);
                GlobalVars.todoDB.save();
            }
            
            // Runs for both stores on every start, because save, which also refreshes headers, ran
            // only on first run.
            GlobalVars.packDB.refreshListHeaders(); GlobalVars.todoDB.refreshListHeaders();
            // Expenses load last; ExpensesControl binds to GlobalVars.expenses.
            loadExpenses();
        }


        static public void saveExpenses() 
        {
            SerializeHelper<ExpenseDBClass>.saveElement(GlobalVars.expenses, "expensedb");
        }

        static public void loadExpenses()
        {
            // When nothing is stored, an empty store is created and saved at once, so later loads
            // find it.
            GlobalVars.expenses = SerializeHelper<ExpenseDBClass>.loadElement("expensedb");
            if (GlobalVars.expenses == null)
            {
                GlobalVars.expenses = new ExpenseDBClass();
                StorageHelper.saveExpenses();
            }
        }

        /// <summary>
        /// Returns the DBClass stored under fileName, or builds one from the workbook at
        /// deaultXlsName. bEmptyDB reports which path ran, and callers use it to seed starter
        /// lists.
        /// </summary>
        static public DBClass readDB(string fileName, string deaultXlsName, out bool bEmptyDB)
        {
            DBClass res = SerializeHelper<DBClass>.loadElement(fileName);
            bEmptyDB = false;
            if (res == null)
            {
                bEmptyDB = true;
                C1XLBook book = new C1XLBook();
                StreamResourceInfo sri = App.GetResourceStream(new Uri(deaultXlsName, UriKind.Relative));
                using (sri.Stream)
                    book.Load(sri.Stream);
                res = new DBClass();
                foreach (XLSheet sheet in book.Sheets)
                {
                    // Each sheet has one column per language. Column 1 is the default, and columns
                    // 2 to 7 are chosen by exact culture name, ignoring case. For example, "de-DE"
                    // reads column 2, while "de-AT" falls back to column 1.
                    int idx = 1; 
                    string culture_name = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    if (culture_name.ToLower() == "ru-ru") idx = 7;
                    if (culture_name.ToLower() == "ko-kr") idx = 6;
                    if (culture_name.ToLower() == "ja-jp") idx = 5;
                    if (culture_name.ToLower() == "es-es") idx = 4;
                    if (culture_name.ToLower() == "zh-cn") idx = 3;
                    if (culture_name.ToLower() == "de-de") idx = 2;
                    // Row 1 holds the sheet's item type, so there is one item type per sheet, and
                    // every item below it takes that type as its category.
                    string itemType = sheet.GetCell(1, idx).Text;
                    res.itemTypes.Add(itemType);
                    // Items run from row 2 down to the first missing or blank cell in the chosen
                    // column. Names are stored untrimmed; only the blank test trims.
                    for (int r = 2; sheet.GetCell(r, idx) != null; r++)
                    {
                        if (sheet.GetCell(r, idx).Text.Trim() == "")
                            break;
                        res.librarry.Add(new Item() { name = sheet.GetCell(r, idx).Text, category = itemType });
                    }
                }


                // Saved at once, so the next run loads this copy and bEmptyDB stays false.
                StorageHelper.saveDB(res, fileName);
            }
            // Set on both paths, after loading from storage as well as after building from the
            // workbook.
            res.fileName = fileName;
            res.xlsFileName = deaultXlsName;

            return res;
        }


        static public void saveDB(DataModel.DBClass db, string fileName)
        {
            SerializeHelper<DataModel.DBClass>.saveElement(db, fileName);
        }

    }

}
