// Stand-in for Silverlight's Style, Setter, ResourceDictionary and the templates (DataTemplate, ControlTemplate, ItemsPanelTemplate).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public abstract class SetterBase { }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : Collection<SetterBase> { }

    public sealed partial class Style
    {
        readonly SetterBaseCollection setters = new SetterBaseCollection();
        public Style() { }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        /// <summary>
        /// The setters stay editable after the style is used, where Silverlight seals a style in
        /// use and then throws on changes.
        /// </summary>
        public SetterBaseCollection Setters { get { return setters; } }
    }

    public partial class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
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
