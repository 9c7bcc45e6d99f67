using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace C1.Phone
{
    /// <summary>
    /// Gives each element a gesture listener that turns its two-finger manipulations into pinch events.
    /// </summary>
    public static class C1GestureService
    {
        private static readonly ConditionalWeakTable<DependencyObject, C1GestureListener> _listeners = new ConditionalWeakTable<DependencyObject, C1GestureListener>();

        /// <summary>
        /// Gets the gesture listener of an element, made on first use.
        /// </summary>
        public static C1GestureListener GetGestureListener(DependencyObject obj)
        {
            return _listeners.GetValue(obj, o => new C1GestureListener(o as UIElement));
        }
    }

    /// <summary>
    /// Raises PinchStarted, PinchDelta and PinchCompleted from the manipulations of its element that carry a scale.
    /// </summary>
    public class C1GestureListener
    {
        private bool _pinching;
        private Point _origin;
        private UIElement _container;

        /// <summary>
        /// Occurs when a manipulation starts to scale.
        /// </summary>
        public event EventHandler<C1PinchStartedGestureEventArgs> PinchStarted;
        /// <summary>
        /// Occurs when the scale of a pinch changes.
        /// </summary>
        public event EventHandler<C1PinchGestureEventArgs> PinchDelta;
        /// <summary>
        /// Occurs when a pinch ends.
        /// </summary>
        public event EventHandler<C1PinchGestureEventArgs> PinchCompleted;

        internal C1GestureListener(UIElement element)
        {
            if (element == null) return;
            element.ManipulationDelta += OnManipulationDelta;
            element.ManipulationCompleted += OnManipulationCompleted;
        }

        // A manipulation without a scale (0 or 1) is a drag, not a pinch.
        private static double Ratio(Point scale)
        {
            return scale.X > 0 && scale.Y > 0 ? (scale.X + scale.Y) / 2 : Math.Max(scale.X, scale.Y);
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var ratio = e.CumulativeManipulation != null ? Ratio(e.CumulativeManipulation.Scale) : 0;
            if (!_pinching)
            {
                if (ratio <= 0 || ratio == 1) return;
                _pinching = true;
                _origin = e.ManipulationOrigin;
                _container = e.ManipulationContainer;
                if (PinchStarted != null) PinchStarted(this, new C1PinchStartedGestureEventArgs(_container, _origin));
            }
            if (ratio > 0 && PinchDelta != null) PinchDelta(this, new C1PinchGestureEventArgs(e.ManipulationContainer, e.ManipulationOrigin, ratio));
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!_pinching) return;
            _pinching = false;
            var ratio = e.TotalManipulation != null ? Ratio(e.TotalManipulation.Scale) : 1;
            if (PinchCompleted != null) PinchCompleted(this, new C1PinchGestureEventArgs(e.ManipulationContainer, e.ManipulationOrigin, ratio > 0 ? ratio : 1));
        }
    }

    /// <summary>
    /// Data of a starting pinch.
    /// </summary>
    public class C1PinchStartedGestureEventArgs : EventArgs
    {
        private readonly UIElement _container;
        private readonly Point _origin;

        internal C1PinchStartedGestureEventArgs(UIElement container, Point origin)
        {
            _container = container;
            _origin = origin;
        }

        /// <summary>
        /// Gets the point that lies the given fraction of the way from the first finger to the second, relative to an element.
        /// The runtime reports the manipulation's origin (the centre between the fingers) only, so every fraction gives it.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, double fraction)
        {
            if (_container == null || relativeTo == _container) return _origin;
            return _container.TransformToVisual(relativeTo).Transform(_origin);
        }
    }

    /// <summary>
    /// Data of a pinch in progress or completed.
    /// </summary>
    public class C1PinchGestureEventArgs : C1PinchStartedGestureEventArgs
    {
        internal C1PinchGestureEventArgs(UIElement container, Point origin, double distanceRatio) : base(container, origin)
        {
            DistanceRatio = distanceRatio;
        }

        /// <summary>
        /// Gets the distance between the fingers divided by their distance when the pinch started.
        /// </summary>
        public double DistanceRatio { get; private set; }
    }
}
