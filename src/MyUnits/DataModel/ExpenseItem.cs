/*
 * A single expense record with six plain properties. It has a method that copies it into a new
 * object and one that overwrites it in place, for editing.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Voyager.Utils;
using C1.Phone.Excel;
using System.Windows.Resources;

namespace MyUnits.DataModel
{
    public class ExpenseItem {
        public ExpenseItem() 
        {
            // Strings start empty rather than null. The delete handler in ExpensesControl tests
            // photoURL against the empty string.
            name = category = date = currency = photoURL = "";
            value = 0.0;

        }

        public ExpenseItem clone() 
        {
            return new ExpenseItem() 
            { 
                name = this.name, category = this.category, date = this.date, 
                value = this.value, currency = this.currency, photoURL = this.photoURL
            };
        }

        /// <summary>
        /// Copies every field into this existing instance, so a collection that already holds it
        /// sees the new values without the entry being replaced.
        /// </summary>
        public void set(ExpenseItem source) 
        {
            this.name = source.name;
            this.category = source.category;
            this.date = source.date;
            this.value = source.value;
            this.currency = source.currency;
            this.photoURL = source.photoURL;
        }

        public string name{ get; set; }
        public string category { get; set; }
        public string date { get; set; }
        public double value { get; set; }
        public string currency { get; set; }
        public string photoURL { get; set; }
    }

}
