/*
 * Keeps each distinct string once, in the order it was first added, and maps it to that position,
 * while also counting every addition, repeats included.
 */
using System.Collections.Generic;

namespace C1.Phone.Excel
{
    internal class SharedStringTable
    {
        /// <summary>
        /// Grows on every Add, duplicates included, so Total can exceed Count; only Clear resets
        /// it.
        /// </summary>
        internal int _total;
        private Dictionary<string, int> _indexes;
        private List<string> _list;
        private C1XLBook _book;
        private SharedStringTable()
        {
            _indexes = new Dictionary<string, int>();
            _list = new List<string>();
            _total = 0;
        }
        public SharedStringTable(C1XLBook book) : this()
        {
            _book = book;
        }
        public int Count
        {
            get { return _list.Count; }
        }
        public int Total
        {
            get { return _total; }
        }
        public string this[int index]
        {
            get { return _list[index]; }
        }
        public void Clear()
        {
            _total = 0;
            _list.Clear();
            _indexes.Clear();
        }
        public void Add(string value)
        {
            _total++;
            if (!_indexes.ContainsKey(value))
            {
                // Count is read before the list grows, so the index equals the list position:
                // adding "a", "b", "a" gives a=0 and b=1, with Total 3 and Count 2.
                _indexes.Add(value, Count);
                _list.Add(value);
            }
        }
        public int IndexOf(string value)
        {
            // A string that was never added throws KeyNotFoundException.
            return _indexes[value];
        }
    }
}
