// Stand-in for Silverlight's Storyboard, DoubleAnimation and easing: Begin steps each animation to its end at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }
    /// <summary>
    /// Only EaseIn exists here, so an easing function's EasingMode defaults to EaseIn; Silverlight
    /// also has EaseOut and EaseInOut, and its default is EaseOut.
    /// </summary>
    public enum EasingMode { EaseIn }

    // Animations end at once, so an easing function is only kept.
    public interface IEasingFunction { }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
    }

    public class QuadraticEase : EasingFunctionBase { }

    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Timeline), null);
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Timeline), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Timeline), null);
        internal FrameworkElement Scope;   // the element whose name scope TargetName is looked up in
        public Duration Duration { get; set; } = Duration.Automatic;
        public event EventHandler Completed;
        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }
        internal virtual void Apply(DependencyObject target, string targetName, PropertyPath path, FrameworkElement scope, List<Action> undo) { }
        internal virtual object EndValue(object current) { return current; }
        internal virtual object StartValue() { return null; }
    }

    public sealed class TimelineCollection : Collection<Timeline> { }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        readonly TimelineCollection children = new TimelineCollection();
        readonly List<Action> undo = new List<Action>();
        ClockState state = ClockState.Stopped;
        int run;

        public TimelineCollection Children { get { return children; } }

        public static void SetTarget(Timeline timeline, DependencyObject value) { timeline.SetValue(TargetProperty, value); }
        public static DependencyObject GetTarget(Timeline timeline) { return (DependencyObject)timeline.GetValue(TargetProperty); }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        public ClockState GetCurrentState() { return state; }

        public void Begin()
        {
            Revert();
            state = ClockState.Active;
            Apply(GetTarget(this), GetTargetName(this), GetTargetProperty(this), Scope, undo);
            int me = ++run;
            Dispatcher.Main.Post(() =>
            {
                if (me != run || state != ClockState.Active) return;
                state = ClockState.Filling;
                foreach (var c in children) c.RaiseCompleted();
                RaiseCompleted();
            });
        }

        internal override void Apply(DependencyObject target, string targetName, PropertyPath path, FrameworkElement scope, List<Action> undo)
        {
            foreach (var c in children)
                c.Apply(GetTarget(c) ?? target, GetTargetName(c) ?? targetName, GetTargetProperty(c) ?? path, c.Scope ?? scope ?? Scope, undo);
        }

        public void Stop() { run++; state = ClockState.Stopped; Revert(); }

        void Revert() { for (int i = undo.Count - 1; i >= 0; i--) undo[i](); undo.Clear(); }
    }

    public abstract class AnimationTarget : Timeline
    {
        static readonly Regex step = new Regex(@"\(([^)]*)\)|[^.()]+");

        // Resolves the target and the path to (object, property) and sets the animated end value; undo removes it.
        internal override void Apply(DependencyObject target, string targetName, PropertyPath path, FrameworkElement scope, List<Action> undo)
        {
            if (target == null && targetName != null && scope != null) target = scope.FindName(targetName) as DependencyObject;
            if (target == null || path == null) throw new InvalidOperationException("Cannot resolve the animation target.");
            object o = target;
            DependencyProperty dp = path.Property;
            PropertyInfo pi = null;
            if (dp == null)
            {
                var steps = step.Matches(path.Path);
                for (int i = 0; i < steps.Count; i++)
                {
                    if (i > 0) o = dp != null ? ((DependencyObject)o).GetValue(dp) : pi.GetValue(o, null);
                    if (o == null) throw new InvalidOperationException("Cannot resolve the animation path " + path.Path);
                    string s = steps[i].Groups[1].Success ? steps[i].Groups[1].Value : steps[i].Value;
                    string name = s.Substring(s.LastIndexOf('.') + 1), owner = s.Contains(".") ? s.Substring(0, s.LastIndexOf('.')) : null;
                    dp = o is DependencyObject ? DependencyProperty.Find(o.GetType(), name) ?? (owner != null ? DependencyProperty.FindByOwnerName(owner, name) : null) : null;
                    pi = dp == null ? o.GetType().GetProperty(name) : null;
                    if (dp == null && pi == null) throw new InvalidOperationException("Cannot resolve the animation path " + path.Path);
                }
            }
            var d = o as DependencyObject;
            if (dp != null)
            {
                object from = StartValue();
                if (from != null) d.SetAnimated(dp, from);
                d.SetAnimated(dp, BindingExpression.ConvertTo(EndValue(d.GetValue(dp)), dp.PropertyType));
                undo.Add(() => d.SetAnimated(dp, DependencyProperty.UnsetValue));
            }
            else
            {
                object old = pi.GetValue(o, null);
                pi.SetValue(o, EndValue(old), null);
                undo.Add(() => pi.SetValue(o, old, null));
            }
        }
    }

    public sealed class DoubleAnimation : AnimationTarget
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object StartValue() { return From; }
        internal override object EndValue(object current)
        {
            double c = current is double ? (double)current : 0;
            return To ?? From ?? c;
        }
    }

    public sealed class DiscreteObjectKeyFrame : DependencyObject
    {
        public object Value { get; set; }
    }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : AnimationTarget
    {
        readonly List<DiscreteObjectKeyFrame> frames = new List<DiscreteObjectKeyFrame>();
        public IList<DiscreteObjectKeyFrame> KeyFrames { get { return frames; } }
        /// <summary>
        /// The last frame in list order gives the end value, since frames here carry no KeyTime;
        /// Silverlight takes the value of the frame with the latest KeyTime.
        /// </summary>
        internal override object EndValue(object current) { return frames.Count > 0 ? frames[frames.Count - 1].Value : current; }
    }
}
