/*
 * Extension methods that walk up the visual tree: the ancestor walk lazily yields each parent from
 * GetVisualParent until that returns null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MyUnits {
internal static class TreeHelpers
{
    public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
    {
        FrameworkElement parent = node.GetVisualParent();
        while (parent != null)
        {
            yield return parent;
            parent = parent.GetVisualParent();
        }
    }

    public static FrameworkElement GetVisualParent(this FrameworkElement node)
    {
        // A parent that is not a FrameworkElement comes back as null, which ends the ancestor walk
        // there even if higher ancestors exist.
        return VisualTreeHelper.GetParent(node) as FrameworkElement;

    }
}}
