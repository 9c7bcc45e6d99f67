// Stand-in for Silverlight's System.Windows.Media: brushes, image sources (no pixels), transforms, caches, geometry.
using System;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1.0;
    }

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

    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) { Point p; TryTransform(point, out p); return p; }
        public virtual bool TryTransform(Point inPoint, out Point outPoint) { outPoint = inPoint; return true; }
        public virtual Rect TransformBounds(Rect rect)
        {
            var a = Transform(new Point(rect.Left, rect.Top)); var b = Transform(new Point(rect.Right, rect.Bottom));
            return new Rect(a, b);
        }
    }

    public abstract class Transform : GeneralTransform { }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
        public override bool TryTransform(Point p, out Point o) { o = new Point(p.X + X, p.Y + Y); return true; }
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public override bool TryTransform(Point p, out Point o) { o = new Point(CenterX + (p.X - CenterX) * ScaleX, CenterY + (p.Y - CenterY) * ScaleY); return true; }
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
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        public virtual void SetSource(System.IO.Stream streamSource) { }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Shape), new PropertyMetadata(1.0));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Shape), null);
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        protected override Size MeasureOverride(Size availableSize) { return new Size(); }
    }

    public sealed class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), null);
        public Geometry Data { get { return (Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }

    public sealed class Rectangle : Shape { }
    public sealed class Ellipse : Shape { }
}
