// Stand-in for Silverlight's UIElement.TransformToVisual and the translate transform it gives (C1.Phone's pinch positions).
using System.Windows.Media;

namespace System.Windows
{
    public partial class UIElement
    {
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            // Only layout offsets are summed, so render transforms are ignored, while
            // Silverlight's result includes them.
            var a = ScreenOffset(); var b = visual != null ? visual.ScreenOffset() : new Point();
            return new TranslateTransform { X = a.X - b.X, Y = a.Y - b.Y };
        }
    }
}

namespace System.Windows.Media
{
    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) { Point p; TryTransform(point, out p); return p; }
        public abstract bool TryTransform(Point inPoint, out Point outPoint);
    }

    public abstract class Transform : GeneralTransform { }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
        public override bool TryTransform(Point inPoint, out Point outPoint) { outPoint = new Point(inPoint.X + X, inPoint.Y + Y); return true; }
    }
}
