/*
 * A named, categorized checklist entry whose checked state notifies data bindings whenever it is
 * set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Voyager.Utils;

namespace MyUnits.DataModel
{
    public class Item : INotifyPropertyChanged
    {
        public string name { get; set; }
        public bool _isChecked = false;
        public bool isChecked 
        { 
            get { return _isChecked; } 
            // Raises the notification on every assignment, even when the value does not change.
            set { _isChecked = value; RaisePropertyChanged("isChecked"); } 
        }
        public string category { get; set; }

        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The copy always starts unchecked. loadAll uses it to fill the starter lists from the
        /// library.
        /// </summary>
        internal Item clone()
        {
            return new Item() { name = this.name, category = this.category, isChecked = false };
        }
    }

}
