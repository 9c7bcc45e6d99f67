// Stand-in for Silverlight's System.Windows.Media (brushes, image sources without pixels, cache modes, geometry) and the shapes Shape and Path.
using System;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), null);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public override string ToString() { return Color.ToString(); }
    }

    public abstract class ImageSource : DependencyObject { }

    public abstract class CacheMode : DependencyObject { }

    public sealed class BitmapCache : CacheMode
    {
        public double RenderAtScale { get; set; } = 1.0;
    }

    public abstract class Geometry : DependencyObject { }

    // Path data kept as its mini-language text; nothing is drawn.
    public sealed class PathGeometry : Geometry
    {
        public string Figures { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Shape), null);
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        /// <summary>
        /// Shapes here always measure as 0 by 0, while Silverlight's Shape sizes itself to its
        /// geometry, stroke and Stretch.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) { return new Size(); }
    }

    public sealed class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), null);
        public Geometry Data { get { return (Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }

}
