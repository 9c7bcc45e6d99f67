// Stand-in for Silverlight's dependency property system: DependencyObject, DependencyProperty, PropertyMetadata.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal bool HasDefault;
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; HasDefault = true; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object o, object n) { Property = p; OldValue = o; NewValue = n; }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public partial class DependencyProperty
    {
        public static readonly object UnsetValue = new UnsetValueType();
        sealed class UnsetValueType { public override string ToString() { return "{DependencyProperty.UnsetValue}"; } }
        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        internal string Name;
        internal Type PropertyType, OwnerType;
        internal PropertyMetadata Metadata;
        internal bool IsAttached, Inherits;
        object defaultValue;

        DependencyProperty(string name, Type type, Type owner, PropertyMetadata md, bool attached)
        {
            Name = name; PropertyType = type; OwnerType = owner; Metadata = md; IsAttached = attached;
            defaultValue = md != null && md.HasDefault ? md.DefaultValue : (type.IsValueType ? Activator.CreateInstance(type) : null);
            lock (registry)
            {
                Dictionary<string, DependencyProperty> d;
                if (!registry.TryGetValue(owner, out d)) registry[owner] = d = new Dictionary<string, DependencyProperty>();
                d[name] = this;
            }
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal object DefaultValue { get { return defaultValue; } }

        // Finds a registered property by name on a type or its bases (bindings and the XAML loader use it).
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    Dictionary<string, DependencyProperty> d;
                    DependencyProperty p;
                    if (registry.TryGetValue(t, out d) && d.TryGetValue(name, out p)) return p;
                }
            }
            return null;
        }

        internal static DependencyProperty FindByOwnerName(string owner, string name)
        {
            lock (registry)
                foreach (var kv in registry)
                    if (kv.Key.Name == owner && kv.Value.ContainsKey(name)) return kv.Value[name];
            return null;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public partial class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> local = new Dictionary<DependencyProperty, object>();
        Dictionary<DependencyProperty, object> styled, animated;
        internal Dictionary<DependencyProperty, BindingExpression> bindings;
        internal event Action<DependencyObject, DependencyProperty> PropertyChangedInternal;

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            if (animated != null && animated.TryGetValue(dp, out v)) return v;
            if (local.TryGetValue(dp, out v)) return v;
            if (styled != null && styled.TryGetValue(dp, out v)) return v;
            if (dp.Inherits)
            {
                DependencyObject p = InheritanceParent;
                if (p != null) return p.GetValue(dp);
            }
            return dp.DefaultValue;
        }

        /// <summary>
        /// No thread check is made here or in GetValue, whereas Silverlight throws
        /// UnauthorizedAccessException when a dependency object is read or written off the thread
        /// that owns it.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression be;
            if (bindings != null && bindings.TryGetValue(dp, out be) && !be.Updating)
            {
                if (be.ParentBinding.Mode == BindingMode.TwoWay) { SetLocal(dp, value); be.TargetChanged(); return; }
                be.Detach(); bindings.Remove(dp);
            }
            SetLocal(dp, value);
        }

        internal void SetLocal(DependencyProperty dp, object value)
        {
            if (value == DependencyProperty.UnsetValue) { ClearLocal(dp); return; }
            object old = GetValue(dp);
            // Any object is stored without being checked against the property's type, whereas
            // Silverlight rejects a value of the wrong type with an exception.
            local[dp] = value;
            Changed(dp, old);
        }

        void ClearLocal(DependencyProperty dp)
        {
            object old = GetValue(dp);
            if (local.Remove(dp)) Changed(dp, old);
        }

        public void ClearValue(DependencyProperty dp)
        {
            BindingExpression be;
            if (bindings != null && bindings.TryGetValue(dp, out be)) { be.Detach(); bindings.Remove(dp); }
            ClearLocal(dp);
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            BindingExpression be;
            if (bindings != null && bindings.TryGetValue(dp, out be)) return be;
            object v;
            return local.TryGetValue(dp, out v) ? v : DependencyProperty.UnsetValue;
        }

        internal void SetStyled(Dictionary<DependencyProperty, object> values)
        {
            var old = new Dictionary<DependencyProperty, object>();
            var keys = new HashSet<DependencyProperty>(values.Keys);
            if (styled != null) keys.UnionWith(styled.Keys);
            foreach (var k in keys) old[k] = GetValue(k);
            styled = values;
            foreach (var k in keys) Changed(k, old[k]);
        }

        internal void SetAnimated(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            if (value == DependencyProperty.UnsetValue) { if (animated == null || !animated.Remove(dp)) return; }
            else (animated ?? (animated = new Dictionary<DependencyProperty, object>()))[dp] = value;
            Changed(dp, old);
        }

        internal virtual DependencyObject InheritanceParent { get { return null; } }

        internal void Changed(DependencyProperty dp, object old)
        {
            object now = GetValue(dp);
            if (Equals(old, now)) return;
            var args = new DependencyPropertyChangedEventArgs(dp, old, now);
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null) dp.Metadata.PropertyChangedCallback(this, args);
            OnPropertyChanged(args);
            var h = PropertyChangedInternal;
            if (h != null) h(this, dp);
            if (dp.Inherits) OnInheritedChanged(dp, old);
        }

        internal virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e) { }
        internal virtual void OnInheritedChanged(DependencyProperty dp, object old) { }
        internal bool Inheriting(DependencyProperty dp) { return !local.ContainsKey(dp) && (styled == null || !styled.ContainsKey(dp)) && (animated == null || !animated.ContainsKey(dp)); }
    }
}
