// Stand-in for Silverlight's System.Windows.FrameworkElement: names, data context, resources, styles, size and alignment layout.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    /// <summary>
    /// These arguments carry no sizes, unlike Silverlight's SizeChangedEventArgs, which gives
    /// PreviousSize and NewSize.
    /// </summary>
    public class SizeChangedEventArgs : RoutedEventArgs { }

    public partial class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = Inherit(DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null));
        public static readonly DependencyProperty LanguageProperty = Inherit(DependencyProperty.Register("Language", typeof(XmlLanguage), typeof(FrameworkElement), new PropertyMetadata(XmlLanguage.GetLanguage("en-US"))));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata((d, e) => ((FrameworkElement)d).ApplyStyles()));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty ActualHeightProperty = DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), null);

        static DependencyProperty Inherit(DependencyProperty p) { p.Inherits = true; return p; }

        internal Dictionary<string, object> NameScope;
        internal DependencyObject TemplatedParent { get; set; }
        internal Style ThemeStyle;
        FrameworkElement parent;
        ResourceDictionary resources;

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public XmlLanguage Language { get { return (XmlLanguage)GetValue(LanguageProperty); } set { SetValue(LanguageProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public double ActualWidth { get { return (double)GetValue(ActualWidthProperty); } }
        public double ActualHeight { get { return (double)GetValue(ActualHeightProperty); } }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded, Unloaded;
        public event SizeChangedEventHandler SizeChanged;

        internal void RaiseLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs()); }
        internal void RaiseUnloaded() { if (Unloaded != null) Unloaded(this, new RoutedEventArgs()); }
        internal void RaiseSizeChanged()
        {
            SetLocal(ActualWidthProperty, RenderSize.Width);
            SetLocal(ActualHeightProperty, RenderSize.Height);
            if (SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs());
        }

        // Logical parent: set by the content, child and children properties that take this element.
        internal void SetLogicalParent(FrameworkElement p)
        {
            if (p != null && parent != null && parent != p) throw new InvalidOperationException("Element is already the child of another element.");
            var old = InheritedValues();
            parent = p;
            InheritedChanged(old);
        }

        internal static void SetLogicalParent(object child, FrameworkElement p)
        {
            var fe = child as FrameworkElement;
            if (fe != null) fe.SetLogicalParent(p);
        }

        internal override DependencyObject InheritanceParent { get { return (DependencyObject)VisualParent ?? parent; } }

        public object FindName(string name)
        {
            for (DependencyObject e = this; e != null; )
            {
                var fe = e as FrameworkElement;
                if (fe == null) break;
                object o;
                if (fe.NameScope != null) return fe.NameScope.TryGetValue(name, out o) ? o : null;
                e = (DependencyObject)fe.parent ?? fe.VisualParent;
            }
            return null;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingExpression be;
            if (bindings == null) bindings = new Dictionary<DependencyProperty, BindingExpression>();
            else if (bindings.TryGetValue(dp, out be)) be.Detach();
            be = new BindingExpression(this, dp, binding);
            bindings[dp] = be;
            be.Attach();
            return be;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression be;
            return bindings != null && bindings.TryGetValue(dp, out be) ? be : null;
        }

        internal void ApplyStyles()
        {
            var values = new Dictionary<DependencyProperty, object>();
            AddSetters(ThemeStyle, values);
            AddSetters(Style, values);
            SetStyled(values);
        }

        static void AddSetters(Style s, Dictionary<DependencyProperty, object> values)
        {
            if (s == null) return;
            AddSetters(s.BasedOn, values);
            foreach (var b in s.Setters)
            {
                var st = b as Setter;
                if (st != null && st.Property != null) values[st.Property] = BindingExpression.ConvertTo(st.Value, st.Property.PropertyType) ?? st.Value;
            }
        }

        // ---- layout: size, margin and alignment around MeasureOverride/ArrangeOverride ----
        protected virtual Size MeasureOverride(Size availableSize) { return base.MeasureCore(availableSize); }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            if (VisualChildren != null) foreach (var c in VisualChildren) c.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        static double Clamp(double v, double min, double max) { return Math.Max(min, Math.Min(max, v)); }

        /// <summary>
        /// Size limits come from Width and Height alone, whereas Silverlight's layout also applies
        /// MinWidth, MaxWidth, MinHeight and MaxHeight.
        /// </summary>
        void Limits(out double minW, out double maxW, out double minH, out double maxH)
        {
            double w = Width, h = Height;
            maxW = double.IsNaN(w) ? double.PositiveInfinity : w;
            minW = double.IsNaN(w) ? 0 : w;
            maxH = double.IsNaN(h) ? double.PositiveInfinity : h;
            minH = double.IsNaN(h) ? 0 : h;
        }

        internal override Size MeasureCore(Size available)
        {
            var m = Margin;
            double minW, maxW, minH, maxH;
            Limits(out minW, out maxW, out minH, out maxH);
            var inner = new Size(Clamp(Math.Max(0, available.Width - m.Left - m.Right), minW, maxW), Clamp(Math.Max(0, available.Height - m.Top - m.Bottom), minH, maxH));
            var s = MeasureOverride(inner);
            double w = Clamp(s.Width, minW, maxW) + m.Left + m.Right, h = Clamp(s.Height, minH, maxH) + m.Top + m.Bottom;
            return new Size(Math.Max(0, Math.Min(w, available.Width)), Math.Max(0, Math.Min(h, available.Height)));
        }

        internal override void ArrangeCore(Rect r)
        {
            var m = Margin;
            double minW, maxW, minH, maxH;
            Limits(out minW, out maxW, out minH, out maxH);
            double aw = Math.Max(0, r.Width - m.Left - m.Right), ah = Math.Max(0, r.Height - m.Top - m.Bottom);
            double dw = Math.Max(0, DesiredSize.Width - m.Left - m.Right), dh = Math.Max(0, DesiredSize.Height - m.Top - m.Bottom);
            var ha = HorizontalAlignment; var va = VerticalAlignment;
            double w = Clamp(ha == HorizontalAlignment.Stretch && double.IsNaN(Width) ? aw : Math.Min(dw, aw), minW, maxW);
            double h = Clamp(va == VerticalAlignment.Stretch && double.IsNaN(Height) ? ah : Math.Min(dh, ah), minH, maxH);
            var s = ArrangeOverride(new Size(w, h));
            w = Math.Min(s.Width, maxW); h = Math.Min(s.Height, maxH);
            double x = r.X + m.Left + (ha == HorizontalAlignment.Center || ha == HorizontalAlignment.Stretch ? (aw - w) / 2 : ha == HorizontalAlignment.Right ? aw - w : 0);
            double y = r.Y + m.Top + (va == VerticalAlignment.Center || va == VerticalAlignment.Stretch ? (ah - h) / 2 : va == VerticalAlignment.Bottom ? ah - h : 0);
            LayoutSlot = new Rect(x, y, w, h);
            SetRenderSize(new Size(w, h));
        }
    }
}
