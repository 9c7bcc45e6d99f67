// Stand-in for Silverlight's System.Windows.Data: Binding, BindingExpression, PropertyPath, IValueConverter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows
{
    public sealed class PropertyPath
    {
        /// <summary>
        /// The path parameters are dropped, so steps such as (0) are not resolved to them as
        /// Silverlight does.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public PropertyPath(object parameter) { var dp = parameter as DependencyProperty; Path = dp != null ? dp.Name : (string)parameter; Property = dp; }
        public string Path { get; private set; }
        internal DependencyProperty Property;
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }
    }

    public class BindingExpressionBase { }

    public sealed class BindingExpression : BindingExpressionBase
    {
        readonly DependencyObject target;
        readonly DependencyProperty dp;
        readonly List<Action> unhook = new List<Action>();
        object leaf; string leafName; // the object and member the last path step reads
        internal bool Updating;

        internal BindingExpression(DependencyObject target, DependencyProperty dp, Binding b) { this.target = target; this.dp = dp; ParentBinding = b; }
        public Binding ParentBinding { get; private set; }

        bool UsesDataContext { get { return ParentBinding.Source == null; } }

        internal void Attach()
        {
            if (UsesDataContext) target.PropertyChangedInternal += OnTargetChanged;
            Refresh();
        }

        internal void Detach() { target.PropertyChangedInternal -= OnTargetChanged; Unhook(); }

        void Unhook() { foreach (var a in unhook) a(); unhook.Clear(); }

        void OnTargetChanged(DependencyObject d, DependencyProperty p)
        {
            if (p == FrameworkElement.DataContextProperty && UsesDataContext && dp != FrameworkElement.DataContextProperty) Refresh();
            else if (p == dp && !Updating && ParentBinding.Mode == BindingMode.TwoWay && OnChange) UpdateSource();
        }

        // A TextBox's Text goes back to the source when the box loses focus (or on UpdateSource), others at once.
        bool OnChange { get { return dp != Controls.TextBox.TextProperty; } }

        internal void TargetChanged() { if (OnChange) UpdateSource(); }
        internal void LostFocus() { UpdateSource(); }

        object Root()
        {
            var b = ParentBinding;
            if (b.Source != null) return b.Source;
            var fe = target as FrameworkElement;
            if (dp == FrameworkElement.DataContextProperty) { var p = fe != null ? fe.InheritanceParent : null; return p != null ? p.GetValue(dp) : null; }
            return target.GetValue(FrameworkElement.DataContextProperty);
        }

        // Walks the path from the source, listening to every step; returns false when a step is missing.
        bool Resolve(out object value)
        {
            Unhook();
            object o = Root();
            leaf = null; leafName = null;
            string path = ParentBinding.Path == null ? "" : ParentBinding.Path.Path.Trim();
            value = o;
            if (path == "" || path == ".") return o != null || ParentBinding.Source != null;
            string[] steps = path.Split('.');
            for (int i = 0; i < steps.Length; i++)
            {
                if (o == null) return false;
                string name = steps[i].Trim('(', ')');
                int dot = name.LastIndexOf('.');
                if (steps[i].StartsWith("(") && i + 1 < steps.Length && !steps[i].EndsWith(")")) { name = steps[++i].TrimEnd(')'); }
                else if (dot >= 0) name = name.Substring(dot + 1);
                leaf = o; leafName = name;
                if (!Read(o, name, i == steps.Length - 1 ? ParentBinding.Path.Property : null, out o)) return false;
            }
            value = o;
            return true;
        }

        bool Read(object o, string name, DependencyProperty known, out object value)
        {
            value = null;
            var d = o as DependencyObject;
            var p = known ?? (d != null ? DependencyProperty.Find(o.GetType(), name) : null);
            if (p != null && d != null)
            {
                Action<DependencyObject, DependencyProperty> h = (s, c) => { if (c == p) Refresh(); };
                d.PropertyChangedInternal += h; unhook.Add(() => d.PropertyChangedInternal -= h);
                value = d.GetValue(p);
                return true;
            }
            var npc = o as INotifyPropertyChanged;
            if (npc != null)
            {
                PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Refresh(); };
                npc.PropertyChanged += h; unhook.Add(() => npc.PropertyChanged -= h);
            }
            var pi = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            // An indexed step such as Items[0] fails here, because the whole step is looked up as
            // a plain property name, while Silverlight bindings can read indexers.
            if (pi == null || pi.GetIndexParameters().Length > 0) return false;
            value = pi.GetValue(o, null);
            return true;
        }

        void Refresh()
        {
            if (Updating) return;
            object v;
            var b = ParentBinding;
            if (!Resolve(out v)) v = DependencyProperty.UnsetValue;
            else
            {
                // The converter always gets a null parameter, since this Binding has no
                // ConverterParameter as Silverlight's does.
                if (b.Converter != null) v = b.Converter.Convert(v, dp.PropertyType, null, CultureInfo.CurrentCulture);
                v = ConvertTo(v, dp.PropertyType);
            }
            if (b.Mode == BindingMode.OneTime) Unhook();
            Updating = true;
            try { target.SetLocal(dp, v == DependencyProperty.UnsetValue ? dp.DefaultValue : v); }
            finally { Updating = false; }
        }

        internal static object ConvertTo(object v, Type t)
        {
            if (v == null || v == DependencyProperty.UnsetValue || t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return v.ToString();
            try
            {
                if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, v);
                var u = Nullable.GetUnderlyingType(t) ?? t;
                if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) return System.Convert.ChangeType(v, u, CultureInfo.CurrentCulture);
                var tc = TypeDescriptor.GetConverter(u);
                if (tc != null && tc.CanConvertFrom(v.GetType())) return tc.ConvertFrom(null, CultureInfo.CurrentCulture, v);
            }
            catch (Exception) { }
            return DependencyProperty.UnsetValue;
        }

        public void UpdateSource()
        {
            var b = ParentBinding;
            object dummy;
            if (b.Mode != BindingMode.TwoWay || !Resolve(out dummy) || leaf == null) return;
            object v = target.GetValue(dp);
            var d = leaf as DependencyObject;
            var p = d != null ? DependencyProperty.Find(leaf.GetType(), leafName) : null;
            var pi = p == null ? leaf.GetType().GetProperty(leafName) : null;
            Type t = p != null ? p.PropertyType : pi != null ? pi.PropertyType : typeof(object);
            if (b.Converter != null) v = b.Converter.ConvertBack(v, t, null, CultureInfo.CurrentCulture);
            v = ConvertTo(v, t);
            if (v == DependencyProperty.UnsetValue) return;
            Updating = true;
            try
            {
                if (p != null) d.SetValue(p, v);
                else if (pi != null && pi.CanWrite) pi.SetValue(leaf, v, null);
            }
            finally { Updating = false; }
        }
    }
}
