/*
 * Walks the WPF visual tree lazily and depth first, yielding each descendant of type T.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Forooshgah.Helper
{
    static class VisualTreeExtensions
    {
        /// <summary>Every descendant of type T in the visual tree, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                    yield return found;
                // Also descends into a match, so a T nested inside another T is yielded too,
                // parent before child.
                foreach (var descendant in child.ChildrenOfType<T>())
                    yield return descendant;
            }
        }
    }
}
