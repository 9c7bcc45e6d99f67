/*
 * Named expense list that holds its items, a last-date string and a lastID counter, all empty or
 * zero when created.
 */
using System.Collections.Generic;

namespace MyUnits.DataModel
{
    public class ExpenseList
    {
        public ExpenseList()
        {
            name = lastDate = "";
            items = new List<ExpenseItem>();
            lastID = 0;
        }
        public string name { get; set; }        
        public string lastDate { get; set; }
        public List<ExpenseItem> items { get; set; }
        public int lastID { get; set; }
    }
}
