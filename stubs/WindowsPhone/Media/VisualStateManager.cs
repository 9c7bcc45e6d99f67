// Stand-in for Silverlight's VisualStateManager, VisualStateGroup and VisualState; also the template part attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public class VisualStateChangedEventArgs : EventArgs
    {
        public VisualState NewState { get; internal set; }
    }

    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        readonly List<VisualState> states = new List<VisualState>();
        public string Name { get; set; }
        public IList States { get { return states; } }
        public VisualState CurrentState { get; internal set; }
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;

        internal VisualState Find(string name) { foreach (var s in states) if (s.Name == name) return s; return null; }

        internal void GoTo(FrameworkElement root, VisualState s)
        {
            // Only CurrentStateChanging is raised here; Silverlight's VisualStateGroup also raises
            // CurrentStateChanged once the new state is set.
            if (CurrentStateChanging != null) CurrentStateChanging(this, new VisualStateChangedEventArgs { NewState = s });
            if (CurrentState != null && CurrentState.Storyboard != null) CurrentState.Storyboard.Stop();
            CurrentState = s;
            if (s.Storyboard != null) { if (s.Storyboard.Scope == null) s.Storyboard.Scope = root; s.Storyboard.Begin(); }
        }
    }

    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            var l = (IList)obj.GetValue(VisualStateGroupsProperty);
            if (l == null) obj.SetValue(VisualStateGroupsProperty, l = new List<VisualStateGroup>());
            return l;
        }

        /// <summary>
        /// useTransitions is ignored here and no VisualTransition ever runs; Silverlight plays the
        /// group's declared or generated transitions when it is true.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            var root = control.TemplateRoot as FrameworkElement;
            if (root == null) return false;
            foreach (VisualStateGroup g in GetVisualStateGroups(root))
            {
                var s = g.Find(stateName);
                if (s == null) continue;
                if (g.CurrentState != s) g.GoTo(root, s);
                return true;
            }
            return false;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class StyleTypedPropertyAttribute : Attribute
    {
        public string Property { get; set; }
        public Type StyleTargetType { get; set; }
    }
}
