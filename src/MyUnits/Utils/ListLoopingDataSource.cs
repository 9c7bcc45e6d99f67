using System.Collections.Generic;

namespace MyUnits.Utils
{
    /// <summary>
    /// Loops over Items in their order: the item after the last is the first. Items are found by
    /// Comparer, so its key must tell every item apart.
    /// </summary>
    public class ListLoopingDataSource<T> : LoopingDataSourceBase {
        private List<T> items = new List<T>();

        public IComparer<T> Comparer { get; set; }

        public IEnumerable<T> Items {
            get { return items; }
            set { items = new List<T>(value); }
        }

        public override object GetNext(object relativeTo) {
            return neighbour(relativeTo, 1);
        }

        public override object GetPrevious(object relativeTo) {
            return neighbour(relativeTo, -1);
        }

        private object neighbour(object relativeTo, int step) {
            if (!(relativeTo is T))
                return null;
            int i = items.FindIndex(x => Comparer.Compare(x, (T)relativeTo) == 0);
            if (i < 0)
                return null;
            return items[(i + step + items.Count) % items.Count];
        }
    }
}
