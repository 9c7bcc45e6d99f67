using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.Phone
{
    /// <summary>
    /// Checks the parts a control's template gives.
    /// </summary>
    internal static class ApplyTemplateHelper
    {
        /// <summary>
        /// Appends to errors when a required part is missing or when a part has the wrong type.
        /// </summary>
        public static void VerifyTemplateChild(Type expected, string kind, string name, object found, bool required, ref string errors)
        {
            if (found == null)
            {
                if (required) errors += string.Format("Missing {0} '{1}' of type {2}. ", kind, name, expected.Name);
            }
            else if (!expected.IsInstanceOfType(found))
            {
                errors += string.Format("The {0} '{1}' must be of type {2}, not {3}. ", kind, name, expected.Name, found.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Calls that differ between the platforms the controls run on.
    /// </summary>
    internal static class PlatformIndependent
    {
        /// <summary>
        /// Whether the element is shown by a design tool; no designer hosts this runtime.
        /// </summary>
        public static bool IsInDesignMode(DependencyObject element)
        {
            return false;
        }
    }

    /// <summary>
    /// Moves controls between their visual states.
    /// </summary>
    internal static class VisualStateHelper
    {
        /// <summary>
        /// Moves the control to the state; returns whether its template has that state.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            return VisualStateManager.GoToState(control, stateName, useTransitions);
        }
    }

    /// <summary>
    /// Extension methods the controls use on the runtime's types.
    /// </summary>
    public static class C1Extensions
    {
        /// <summary>
        /// Gets the panel that hosts the items of an ItemsControl (the ItemsPresenter's panel), or null before the template is applied.
        /// </summary>
        public static Panel GetItemsHost(this ItemsControl control)
        {
            return FindHost(control, control);
        }

        static Panel FindHost(DependencyObject element, ItemsControl owner)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is ItemsPresenter)
                {
                    return VisualTreeHelper.GetChildrenCount(child) > 0 ? VisualTreeHelper.GetChild(child, 0) as Panel : null;
                }
                if (child is ItemsControl && child != owner) continue;
                var found = FindHost(child, owner);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Gets the visual state group of that name declared on the element, or null.
        /// </summary>
        public static VisualStateGroup GetVisualStateGroup(this FrameworkElement element, string name)
        {
            foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(element))
            {
                if (group.Name == name) return group;
            }
            return null;
        }

        /// <summary>
        /// Binds a property of the target one way to the source member the lambda names (x => x.Member).
        /// </summary>
        public static BindingExpressionBase SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> path)
        {
            return target.SetBinding(dp, new Binding().From(source, path));
        }

        /// <summary>
        /// Sets the binding's Source and its Path from the lambda (x => x.A.B gives "A.B").
        /// </summary>
        public static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> path)
        {
            binding.Source = source;
            binding.Path = new PropertyPath(MemberPath(path.Body));
            return binding;
        }

        static string MemberPath(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked) e = ((UnaryExpression)e).Operand;
            var m = e as MemberExpression;
            if (m == null) return "";
            var parent = MemberPath(m.Expression);
            return parent.Length > 0 ? parent + "." + m.Member.Name : m.Member.Name;
        }
    }
}
