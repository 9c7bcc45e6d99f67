/*
 * Holds the app's shared state as static fields. These are the loaded stores, plus the current
 * list, item and mode that pages hand to one another across navigation. They also hold the current
 * tax, tip and currency choices and the names of stored settings. Nothing here is filled beyond
 * language defaults; StorageHelper loads the stores and country list at startup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using C1.Phone.Excel;
using ExchangeRateService;


namespace MyUnits
{
    public class GlobalVars
    {
        /// <summary>
        /// ExpensesControl sets PM_VIEW, PM_EDIT or PM_NEW before navigating to the expense page.
        /// </summary>
        public enum PageMode { PM_VIEW, PM_EDIT, PM_NEW, PM_CATALOG };

        public static MyUnits.Info.Country currentCountry;
        public static List<MyUnits.Info.Country> countryList = null;

        public static DataModel.DBClass todoDB;
        public static DataModel.DBClass packDB;
        public static DataModel.DBClass curDB;
        public static DataModel.ItemList curList;
        public static DataModel.Item curItem;

        public static DataModel.ExpenseDBClass expenses;
        public static DataModel.ExpenseList curExpList;
        public static DataModel.ExpenseItem curExpItem;
        public static int curExpItemIdx;

        public static double curTax;
        public static double curTip;

        /// <summary>
        /// Starts in view mode until a handler changes it before navigation.
        /// </summary>
        public static PageMode curMode = PageMode.PM_VIEW;
        /// <summary>
        /// Eight flags, all false until set.
        /// </summary>
        public static bool[] visiblePivot = new bool[8];
        public static string currentCurrency;
        public static string currentToCurrency;

        public static ObservableCollection<MyUnits.CurrencyConverter.CurrencyConverter> currencies;



        public static bool isWeatherCelsium;

        /// <summary>
        /// Each string names one stored setting.
        /// </summary>
        public static string SETTINGS_LAST_CURRENCY = "last_curr";
        public static string SETTINGS_LAST_HOME_CURRENCY = "last_home_curr";
        public static string SETTINGS_LAST_TO_CURRENCY = "last_to_curr";
        public static string SETTINGS_LAST_UPDATE_CURRENCY = "last_update_curr";
        public static string SETTINGS_LAST_TAX = "last_tax";
        public static string SETTINGS_LAST_TIP = "last_tip";
        public static string SETTINGS_WEATHER_IS_CELSIUM = "weather_celsium";
        public static string SETTINGS_DEMO_RUN_COUNT = "demo_count";
        public static string SETTINGS_LAST_PIVOT_NUM = "pivot_num";


        public static string AppName;
    }
}
