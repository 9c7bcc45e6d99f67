// Stand-in for Silverlight's Style, Setter, ResourceDictionary and the templates (DataTemplate, ControlTemplate, ItemsPanelTemplate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public abstract class SetterBase { }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : Collection<SetterBase> { }

    public sealed partial class Style
    {
        readonly SetterBaseCollection setters = new SetterBaseCollection();
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get { return setters; } }
    }

    public partial class ResourceDictionary : IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        List<ResourceDictionary> merged;
        public Uri Source { get; set; }
        public IList<ResourceDictionary> MergedDictionaries { get { return merged ?? (merged = new List<ResourceDictionary>()); } }

        public object this[object key]
        {
            get
            {
                object v;
                if (items.TryGetValue(key, out v)) return v;
                if (merged != null) for (int i = merged.Count - 1; i >= 0; i--) if (merged[i].Contains(key)) return merged[i][key];
                return null;
            }
            set { items[key] = value; }
        }

        public bool Contains(object key)
        {
            if (items.ContainsKey(key)) return true;
            if (merged != null) foreach (var m in merged) if (m.Contains(key)) return true;
            return false;
        }

        public void Add(object key, object value) { items.Add(key, value); }
        public bool Remove(object key) { return items.Remove(key); }
        public void Clear() { items.Clear(); }
        public int Count { get { return items.Count; } }
        public bool ContainsKey(object key) { return Contains(key); }
        public bool TryGetValue(object key, out object value) { value = this[key]; return Contains(key); }
        public ICollection<object> Keys { get { return items.Keys; } }
        public ICollection<object> Values { get { return items.Values; } }
        bool ICollection<KeyValuePair<object, object>>.IsReadOnly { get { return false; } }
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> kv) { items.Add(kv.Key, kv.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> kv) { return ((ICollection<KeyValuePair<object, object>>)items).Contains(kv); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] a, int i) { ((ICollection<KeyValuePair<object, object>>)items).CopyTo(a, i); }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> kv) { return items.Remove(kv.Key); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return items.GetEnumerator(); }
        void IDictionary.Remove(object key) { items.Remove(key); }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        ICollection IDictionary.Keys { get { return items.Keys; } }
        ICollection IDictionary.Values { get { return items.Values; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return items; } }
        void ICollection.CopyTo(Array a, int i) { ((ICollection)items).CopyTo(a, i); }
    }

    public abstract class FrameworkTemplate : DependencyObject
    {
        // Set by the XAML loader: builds one instance of the template's tree for a templated parent (or null).
        internal Func<DependencyObject, DependencyObject> Factory;
    }

    public partial class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Factory != null ? Factory(null) : null; }
    }
}

namespace System.Windows.Controls
{
    public sealed partial class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed partial class ItemsPanelTemplate : FrameworkTemplate { }
}
