// Stand-in for Silverlight's Control, ContentControl, ContentPresenter and UserControl: templates, default styles, focus.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public partial class FrameworkElement
    {
        public virtual void OnApplyTemplate() { }
    }
}

namespace System.Windows.Controls
{
    public partial class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata((d, e) => ((Control)d).DropTemplate()));
        /// <summary>
        /// Only the control's own value counts here, so a control inside a disabled parent control
        /// still reads true. In Silverlight, a disabled ancestor control disables the controls
        /// under it as well.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, (d, e) => { var c = (Control)d; if (c.IsEnabledChanged != null) c.IsEnabledChanged(c, e); }));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(Control), new PropertyMetadata((d, e) => ((Control)d).LoadDefaultStyle()));

        internal UIElement TemplateRoot;

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        protected object DefaultStyleKey { get { return GetValue(DefaultStyleKeyProperty); } set { SetValue(DefaultStyleKeyProperty, value); } }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        void LoadDefaultStyle()
        {
            var t = DefaultStyleKey as Type;
            ThemeStyle = t != null ? GenericTheme.FindDefaultStyle(t) : null;
            ApplyStyles();
        }

        void DropTemplate()
        {
            if (TemplateRoot != null) { RemoveVisualChild(TemplateRoot); TemplateRoot = null; }
            InvalidateMeasure();
        }

        public bool ApplyTemplate()
        {
            if (TemplateRoot != null) return false;
            var t = Template;
            TemplateRoot = t != null && t.Factory != null ? t.Factory(this) as UIElement : DefaultTemplate();
            if (TemplateRoot == null) return false;
            var fe = TemplateRoot as FrameworkElement;
            if (fe != null && fe.TemplatedParent == null) fe.TemplatedParent = this;
            AddVisualChild(TemplateRoot);
            OnTemplateInstantiated();
            OnApplyTemplate();
            return true;
        }

        internal virtual UIElement DefaultTemplate() { return null; }
        internal virtual void OnTemplateInstantiated() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            var fe = TemplateRoot as FrameworkElement;
            object o;
            return fe != null && fe.NameScope != null && fe.NameScope.TryGetValue(childName, out o) ? o as DependencyObject : null;
        }

        // Elements of the applied template, for parts found by type (the ContentPresenter, the ItemsPresenter).
        internal IEnumerable<UIElement> TemplateElements()
        {
            var stack = new Stack<UIElement>();
            if (TemplateRoot != null) stack.Push(TemplateRoot);
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                yield return e;
                if (e.VisualChildren != null && !(e is Control && e != TemplateRoot)) foreach (var c in e.VisualChildren) stack.Push(c);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            ApplyTemplate();
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Only this control's own IsEnabled and Visibility are checked here. Silverlight's
        /// Control.Focus also returns false when IsTabStop is false.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || Visibility != Visibility.Visible) return false;
            FocusManager.SetFocus(this);
            return true;
        }

        internal override void OnInput(InputKind kind, RoutedEventArgs e)
        {
            switch (kind)
            {
                case InputKind.Tap: OnTap((GestureEventArgs)e); break;
                case InputKind.DoubleTap: OnDoubleTap((GestureEventArgs)e); break;
                case InputKind.Hold: OnHold((GestureEventArgs)e); break;
                case InputKind.MouseLeftButtonDown: OnMouseLeftButtonDown((MouseButtonEventArgs)e); break;
                case InputKind.MouseLeftButtonUp: OnMouseLeftButtonUp((MouseButtonEventArgs)e); break;
                case InputKind.LostFocus: OnLostFocus(e); break;
                case InputKind.ManipulationStarted: OnManipulationStarted((ManipulationStartedEventArgs)e); break;
                case InputKind.ManipulationDelta: OnManipulationDelta((ManipulationDeltaEventArgs)e); break;
            }
        }

        protected virtual void OnTap(GestureEventArgs e) { }
        protected virtual void OnDoubleTap(GestureEventArgs e) { }
        protected virtual void OnHold(GestureEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }
        protected virtual void OnManipulationStarted(ManipulationStartedEventArgs e) { }
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e) { }
    }

    [ContentProperty("Content")]
    public partial class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata((d, e) => ((ContentControl)d).ContentChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        void ContentChanged(object old, object now)
        {
            SetLogicalParent(old, null);
            SetLogicalParent(now, this);
            OnContentChanged(old, now);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override UIElement DefaultTemplate() { return new ContentPresenter { TemplatedParent = this }; }
        internal override UIElement LogicalOnlyChild { get { return Content as UIElement; } }

        internal override void OnTemplateInstantiated()
        {
            foreach (var e in TemplateElements())
            {
                var cp = e as ContentPresenter;
                if (cp == null || cp.TemplatedParent != this) continue;
                if (cp.ReadLocalValue(ContentPresenter.ContentProperty) == DependencyProperty.UnsetValue) cp.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = this });
                if (cp.ReadLocalValue(ContentPresenter.ContentTemplateProperty) == DependencyProperty.UnsetValue) cp.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ContentTemplate") { Source = this });
            }
        }
    }

    [ContentProperty("Content")]
    public partial class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata((d, e) => ((ContentPresenter)d).Rebuild()));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata((d, e) => ((ContentPresenter)d).Rebuild()));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        void Rebuild()
        {
            ClearVisualChildren();
            object c = Content;
            var ui = c as UIElement;
            if (ui != null) { ClearValue(DataContextProperty); AddVisualChild(ui); return; }
            if (c == null && ContentTemplate == null) { ClearValue(DataContextProperty); return; }
            DataContext = c;
            if (ContentTemplate != null) ui = ContentTemplate.LoadContent() as UIElement;
            else ui = new TextBlock { Text = c.ToString() };
            if (ui != null) AddVisualChild(ui);
        }
    }

    [ContentProperty("Content")]
    public partial class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata((d, e) =>
        {
            var u = (UserControl)d;
            SetLogicalParent(e.OldValue, null);
            u.RemoveVisualChild((UIElement)e.OldValue);
            SetLogicalParent(e.NewValue, u);
            if (e.NewValue != null) u.AddVisualChild((UIElement)e.NewValue);
        }));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
    }
}
