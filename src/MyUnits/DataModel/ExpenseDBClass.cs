/*
 * Container for expense data: a list of category names and an observable collection of expense
 * lists, both created empty before the default categories are added.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Resources;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Device.Location;

namespace MyUnits.DataModel
{
    public class ExpenseDBClass
    {
        public List<string> categories { get; set; }        
        public ObservableCollection<ExpenseList> lists { get; set; }

        public ExpenseDBClass()
        {
            categories = new List<string>();
            lists = new ObservableCollection<ExpenseList>();

            // Categories are resource strings looked up by ID, and their order here is the order
            // of the list.
            categories.Add(App.rm.GetString("ID77"));
            categories.Add(App.rm.GetString("ID78"));
            categories.Add(App.rm.GetString("ID79"));
            categories.Add(App.rm.GetString("ID80"));
            categories.Add(App.rm.GetString("ID81"));
            categories.Add(App.rm.GetString("ID82"));
            categories.Add(App.rm.GetString("ID83"));
        }
    }    
}
