using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace MyUnits.Utils
{
    // Abstract base class with all the event and property stuff
    public abstract class LoopingDataSourceBase : ILoopingSelectorDataSource   {
        private object selectedItem;

        #region All stuff that deals with event firing and raising property change events

        /// <summary>
        /// Setting an item equal to the current one by object.Equals raises no event.
        /// </summary>
        public object SelectedItem {
            get { return selectedItem; }
            set {
                if (!object.Equals(selectedItem, value)) {
                    var oldValue = selectedItem;
                    selectedItem = value;
                    OnSelectionChanged(oldValue, selectedItem);
                }
            }
        }

        public event System.EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// The handler is copied first, so an unsubscribe after the null check cannot cause a
        /// NullReferenceException. The event args carry exactly one removed item and one added
        /// item.
        /// </summary>
        protected virtual void OnSelectionChanged(object oldSelectedItem, object newSelectedItem) {
            var eh = SelectionChanged;
            if (eh != null) {
                eh(this, new SelectionChangedEventArgs(new[] { oldSelectedItem }, new[] { newSelectedItem }));
            }
        }

        #endregion

        // methods that actually implement the functionality of a functional looping selector.
        // Implementation should always be non-optimized, because the looping selector can be slow
        // You should optimize the data structure to be quick, and make these methods just lookup the
        // next or previous item.
        public abstract object GetNext(object relativeTo);

        public abstract object GetPrevious(object relativeTo);

    }
}
