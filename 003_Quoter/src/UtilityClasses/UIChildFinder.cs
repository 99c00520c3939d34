/*
 * Searches an element's visual tree depth-first, in child order, for the first descendant of
 * exactly the given type, optionally also requiring a matching Name.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Quoter.UtilityClasses
{
    public static class UIChildFinder
    {
        /// <summary>
        /// The type test is exact, so a subclass of childType never matches. With a null or empty
        /// name, the first child of the exact type is returned. With a name, a same-type child
        /// whose Name differs is searched further down. A null reference, or no match anywhere,
        /// returns null.
        /// </summary>
        public static DependencyObject FindChild(this DependencyObject reference, string childName, Type childType)
        {
            DependencyObject foundChild = null;
            if (reference != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(reference);
                for (int i = 0; i < childrenCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(reference, i);
                    // Children of a different type, and same-type children with a different name,
                    // are searched deeper.
                    if (child.GetType() != childType)
                    {
                        foundChild = FindChild(child, childName, childType);
                        // A match found deeper inside an earlier child ends the loop before any
                        // later sibling is examined.
                        if (foundChild != null) break;
                    }
                    else if (!string.IsNullOrEmpty(childName))
                    {
                        var frameworkElement = child as FrameworkElement;
                        if (frameworkElement != null && frameworkElement.Name == childName)
                        {
                            foundChild = child;
                            break;
                        }
                        foundChild = FindChild(child, childName, childType);
                        if (foundChild != null) break;
                    }
                    else
                    {
                        foundChild = child;
                        break;
                    }
                }
            }
            return foundChild;
        }
    }
}
