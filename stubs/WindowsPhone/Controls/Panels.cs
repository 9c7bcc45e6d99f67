// Stand-in for Silverlight's Panel, Grid, StackPanel, Border, TextBlock and Image with a plain measure/arrange.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly Panel owner;
        internal UIElementCollection(Panel owner) { this.owner = owner; }
        /// <summary>
        /// Adding an element that already has a parent is not checked here, unlike Silverlight,
        /// which throws InvalidOperationException when an element that is already a child elsewhere
        /// is added to a panel.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            FrameworkElement.SetLogicalParent(item, owner);
            base.InsertItem(index, item);
            owner.InsertVisualChild(index, item);
        }
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.RemoveVisualChild(item);
            FrameworkElement.SetLogicalParent(item, null);
        }
        protected override void SetItem(int index, UIElement item) { RemoveItem(index); InsertItem(index, item); }
        protected override void ClearItems() { while (Count > 0) RemoveItem(Count - 1); }
    }

    [ContentProperty("Children")]
    public abstract partial class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        readonly UIElementCollection children;
        protected Panel() { children = new UIElementCollection(this); }
        public UIElementCollection Children { get { return children; } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
    }

    public partial class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool h = Orientation == Orientation.Horizontal;
            var c = h ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            foreach (var e in Children)
            {
                e.Measure(c);
                along += h ? e.DesiredSize.Width : e.DesiredSize.Height;
                across = Math.Max(across, h ? e.DesiredSize.Height : e.DesiredSize.Width);
            }
            return h ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool h = Orientation == Orientation.Horizontal;
            double at = 0;
            foreach (var e in Children)
            {
                if (h) { e.Arrange(new Rect(at, 0, e.DesiredSize.Width, finalSize.Height)); at += e.DesiredSize.Width; }
                else { e.Arrange(new Rect(0, at, finalSize.Width, e.DesiredSize.Height)); at += e.DesiredSize.Height; }
            }
            return finalSize;
        }
    }

    public abstract class DefinitionBase : DependencyObject
    {
        internal double Size, Offset;
        internal abstract GridLength Length { get; }
    }

    public sealed class RowDefinition : DefinitionBase
    {
        /// <summary>
        /// Only Height is kept, while Silverlight's RowDefinition also has MinHeight, MaxHeight and
        /// ActualHeight, so a row is never clamped here.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Height { get { return (GridLength)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        internal override GridLength Length { get { return Height; } }
    }

    public sealed class ColumnDefinition : DefinitionBase
    {
        /// <summary>
        /// Columns likewise lack the MinWidth, MaxWidth and ActualWidth that Silverlight's
        /// ColumnDefinition has.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Width { get { return (GridLength)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        internal override GridLength Length { get { return Width; } }
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    public partial class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        /// <summary>
        /// Only SetColumn is offered, while Silverlight's Grid also has static Get and Set methods
        /// for Row, Column, RowSpan and ColumnSpan.
        /// </summary>
        public static void SetColumn(FrameworkElement e, int v) { e.SetValue(ColumnProperty, v); }

        readonly RowDefinitionCollection rows = new RowDefinitionCollection();
        readonly ColumnDefinitionCollection cols = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get { return rows; } }
        public ColumnDefinitionCollection ColumnDefinitions { get { return cols; } }

        DefinitionBase[] Defs(bool x)
        {
            var list = new List<DefinitionBase>();
            if (x) list.AddRange(cols); else list.AddRange(rows);
            if (list.Count == 0) list.Add(x ? (DefinitionBase)new ColumnDefinition() : new RowDefinition());
            return list.ToArray();
        }

        static void Span(UIElement e, bool x, int n, out int start, out int count)
        {
            start = Math.Max(0, Math.Min(n - 1, (int)e.GetValue(x ? ColumnProperty : RowProperty)));
            // Rows always span one here, because there is no RowSpan attached property, unlike
            // Silverlight's Grid, where Grid.RowSpan lets a child cover several rows.
            count = Math.Max(1, Math.Min(n - start, x ? (int)e.GetValue(ColumnSpanProperty) : 1));
        }

        // Sizes one dimension's definitions: pixels, then autos from their children, then stars share what is left.
        void Resolve(DefinitionBase[] defs, bool x, double available, bool fromContent)
        {
            double used = 0, stars = 0;
            var need = new double[defs.Length];
            foreach (var e in Children)
            {
                int s, c; Span(e, x, defs.Length, out s, out c);
                // Only children inside a single definition feed auto sizes here, while
                // Silverlight's Grid also spreads a spanning child's size over the auto
                // definitions it covers.
                if (c == 1) need[s] = Math.Max(need[s], x ? e.DesiredSize.Width : e.DesiredSize.Height);
            }
            for (int i = 0; i < defs.Length; i++)
            {
                var l = defs[i].Length;
                bool star = l.IsStar && !(fromContent && double.IsInfinity(available));
                if (star) { stars += l.Value; continue; }
                defs[i].Size = l.IsAbsolute ? l.Value : need[i];
                used += defs[i].Size;
            }
            double left = Math.Max(0, available - used);
            for (int i = 0; i < defs.Length; i++)
            {
                var l = defs[i].Length;
                if (!l.IsStar || fromContent && double.IsInfinity(available)) continue;
                double share = stars > 0 ? left * l.Value / stars : 0;
                defs[i].Size = fromContent ? Math.Min(share, need[i]) : share;
            }
            double at = 0;
            foreach (var d in defs) { d.Offset = at; at += d.Size; }
        }

        static double Sum(DefinitionBase[] d, int s, int c) { double t = 0; for (int i = s; i < s + c; i++) t += d[i].Size; return t; }

        protected override Size MeasureOverride(Size availableSize)
        {
            var cd = Defs(true); var rd = Defs(false);
            foreach (var e in Children)
            {
                int cs, cc, rs, rc; Span(e, true, cd.Length, out cs, out cc); Span(e, false, rd.Length, out rs, out rc);
                e.Measure(new Size(Constraint(cd, cs, cc, availableSize.Width), Constraint(rd, rs, rc, availableSize.Height)));
            }
            Resolve(cd, true, availableSize.Width, true);
            Resolve(rd, false, availableSize.Height, true);
            foreach (var e in Children)
            {
                int cs, cc, rs, rc; Span(e, true, cd.Length, out cs, out cc); Span(e, false, rd.Length, out rs, out rc);
                bool autoW = Has(cd, cs, cc, GridUnitType.Auto), autoH = Has(rd, rs, rc, GridUnitType.Auto);
                e.Measure(new Size(autoW ? double.PositiveInfinity : Sum(cd, cs, cc), autoH ? double.PositiveInfinity : Sum(rd, rs, rc)));
            }
            var size = new Size(Sum(cd, 0, cd.Length), Sum(rd, 0, rd.Length));
            foreach (var e in Children)
            {
                int cs, cc, rs, rc; Span(e, true, cd.Length, out cs, out cc); Span(e, false, rd.Length, out rs, out rc);
                size.Width = Math.Max(size.Width, cd[cs].Offset + e.DesiredSize.Width);
                size.Height = Math.Max(size.Height, rd[rs].Offset + e.DesiredSize.Height);
            }
            return size;
        }

        static bool Has(DefinitionBase[] d, int s, int c, GridUnitType t) { for (int i = s; i < s + c; i++) if (d[i].Length.GridUnitType == t) return true; return false; }

        static double Constraint(DefinitionBase[] d, int s, int c, double available)
        {
            if (Has(d, s, c, GridUnitType.Auto)) return double.PositiveInfinity;
            if (Has(d, s, c, GridUnitType.Star)) return available;
            double t = 0; for (int i = s; i < s + c; i++) t += d[i].Length.Value; return t;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var cd = Defs(true); var rd = Defs(false);
            Resolve(cd, true, finalSize.Width, false);
            Resolve(rd, false, finalSize.Height, false);
            foreach (var e in Children)
            {
                int cs, cc, rs, rc; Span(e, true, cd.Length, out cs, out cc); Span(e, false, rd.Length, out rs, out rc);
                e.Arrange(new Rect(cd[cs].Offset, rd[rs].Offset, Sum(cd, cs, cc), Sum(rd, rs, rc)));
            }
            return finalSize;
        }
    }

    [ContentProperty("Child")]
    public sealed partial class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata((d, e) =>
        {
            var b = (Border)d;
            SetLogicalParent(e.OldValue, null); b.RemoveVisualChild((UIElement)e.OldValue);
            SetLogicalParent(e.NewValue, b); if (e.NewValue != null) b.AddVisualChild((UIElement)e.NewValue);
        }));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), null);
        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        // The child sits inside the border thickness plus padding.
        Thickness Inset { get { var b = BorderThickness; var p = Padding; return new Thickness(b.Left + p.Left, b.Top + p.Top, b.Right + p.Right, b.Bottom + p.Bottom); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            var t = Inset; var child = Child;
            double w = t.Left + t.Right, h = t.Top + t.Bottom;
            if (child == null) return new Size(w, h);
            child.Measure(new Size(Math.Max(0, availableSize.Width - w), Math.Max(0, availableSize.Height - h)));
            return new Size(child.DesiredSize.Width + w, child.DesiredSize.Height + h);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var t = Inset;
            if (Child != null) Child.Arrange(new Rect(t.Left, t.Top, Math.Max(0, finalSize.Width - t.Left - t.Right), Math.Max(0, finalSize.Height - t.Top - t.Bottom)));
            return finalSize;
        }
    }

    [ContentProperty("Text")]
    public sealed partial class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlock), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(TextBlock), null);
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        protected override Size MeasureOverride(Size availableSize) { return Estimate(Text, FontSize, TextWrapping == TextWrapping.Wrap, availableSize, Padding); }

        // A plain text estimate: FontSize*0.5 per character, FontSize*1.33 per line.
        internal static Size Estimate(string text, double fontSize, bool wrap, Size available, Thickness pad)
        {
            double cw = fontSize * 0.5, lh = fontSize * 1.33, w = 0, lines = 0;
            double room = Math.Max(cw, available.Width - pad.Left - pad.Right);
            foreach (var line in (text ?? "").Split('\n'))
            {
                double lw = line.TrimEnd('\r').Length * cw;
                if (wrap && lw > room) { lines += Math.Ceiling(lw / room); w = Math.Max(w, room); }
                else { lines++; w = Math.Max(w, lw); }
            }
            return new Size(w + pad.Left + pad.Right, lines * lh + pad.Top + pad.Bottom);
        }
    }

    public sealed partial class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        /// <summary>
        /// Image always measures as zero here, ignoring Source and Stretch, unlike Silverlight,
        /// where an Image sizes itself from its source's pixel size under its Stretch mode.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) { return new Size(); }
    }
}
