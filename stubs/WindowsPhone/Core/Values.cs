// Stand-in for Silverlight's value types and layout enums (Thickness, GridLength, Size, Point, Rect, Duration, ...).
using System;
using System.Globalization;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right }
    public enum TextWrapping { NoWrap = 1, Wrap }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum DurationType { Automatic, TimeSpan, Forever }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }

    public struct GridLength
    {
        readonly double value; readonly GridUnitType type;
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { this.value = value; this.type = type; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public double Value { get { return value; } }
        public GridUnitType GridUnitType { get { return type; } }
        public bool IsStar { get { return type == GridUnitType.Star; } }
        public bool IsAbsolute { get { return type == GridUnitType.Pixel; } }
        public override string ToString() { return type == GridUnitType.Auto ? "Auto" : type == GridUnitType.Star ? value + "*" : value.ToString(CultureInfo.InvariantCulture); }
    }

    public struct Size
    {
        /// <summary>
        /// Negative sizes are accepted, while Silverlight's Size constructor throws
        /// ArgumentException for a negative width or height.
        /// </summary>
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size { Width = double.NegativeInfinity, Height = double.NegativeInfinity }; } }
        public bool IsEmpty { get { return Width < 0; } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
    }

    public struct Rect
    {
        /// <summary>
        /// A negative width or height is accepted here, where Silverlight's Rect constructor throws
        /// ArgumentException.
        /// </summary>
        public Rect(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public static Rect Empty { get { return new Rect { X = double.PositiveInfinity, Y = double.PositiveInfinity, Width = double.NegativeInfinity, Height = double.NegativeInfinity }; } }
        public bool IsEmpty { get { return Width < 0; } }
    }

    public struct Duration
    {
        readonly TimeSpan ts; readonly DurationType type;
        public Duration(TimeSpan timeSpan) { ts = timeSpan; type = DurationType.TimeSpan; }
        Duration(DurationType t) { ts = TimeSpan.Zero; type = t; }
        public static Duration Automatic { get { return new Duration(DurationType.Automatic); } }
        public static Duration Forever { get { return new Duration(DurationType.Forever); } }
        /// <summary>
        /// Automatic and Forever give TimeSpan.Zero here, while Silverlight's TimeSpan property
        /// throws InvalidOperationException when the duration holds no time span.
        /// </summary>
        public TimeSpan TimeSpan { get { return ts; } }
        public static implicit operator Duration(TimeSpan t) { return new Duration(t); }
    }
}

namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }

    public enum Stretch { None, Fill, Uniform }
}

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Visible }
}
