/*
 * Extension helpers over a WPF visual tree. One refreshes every binding in the "Localized" binding
 * group on an element and all its visual descendants. One searches descendants depth-first for an
 * element of an exact type. One moves keyboard and logical focus away from an element being
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace QuataTix.Views.Behaviors
{
    public static class DependencyObjectExtension
    {
        public static void UpdateAllBindings(this DependencyObject o)
        {
            var Fields = new List<FieldInfo>();
            Type type = o.GetType();
            // Gathers public fields along the whole inheritance chain up to object. GetFields also
            // returns public static fields, which is where dependency property identifiers are
            // declared.
            while (type != typeof(object))
            {
                if (type != null)
                {
                    Fields.AddRange(type.GetFields());
                    type = type.BaseType;
                }
            }

            var FieldList = Fields.Where(x => x.FieldType == typeof(DependencyProperty));

            foreach (var item in FieldList)
            {
                // For a static field the instance argument is ignored; a null or
                // non-DependencyProperty value is skipped.
                var dp = item.GetValue(o) as DependencyProperty;
                if (dp == null) continue;
                var expression = BindingOperations.GetBindingExpression(o, dp);
                // Only bindings whose group name is exactly "Localized" are pushed from source to
                // target; other bindings are left untouched.
                if (expression == null || expression.ParentBindingBase.BindingGroupName != "Localized") continue;
                expression.UpdateTarget();
            }

            // Recursion follows visual children only, so elements reachable solely through the
            // logical tree are not refreshed.
            var n = VisualTreeHelper.GetChildrenCount(o);

            for (var i = 0; i < n; i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);
                UpdateAllBindings(child);
            }
        }

        /// <summary>
        /// Returns the first descendant, depth-first, whose runtime type equals childType exactly,
        /// so subclasses do not match. When a predicate is given, that descendant must also be a
        /// FrameworkElement satisfying it. Returns null when reference is null or nothing matches.
        /// </summary>
        public static DependencyObject FindChild(this DependencyObject reference, Func<FrameworkElement, bool> predicate, Type childType)
        {
            DependencyObject foundChild = null;

            if (reference != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(reference);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(reference, i);
                    // If the child is not of the request child type child
                    if(child.GetType() != childType)
                    {
                        // recursively drill down the tree
                        foundChild = FindChild(child, predicate, childType);
                        if (foundChild != null) break;
                    }
                    else if (predicate != null)
                    {
                        // A child of the right type that fails the predicate is not searched
                        // further, so its own descendants are never examined.
                        if (child is FrameworkElement frameworkElement && predicate(frameworkElement))
                        {
                            foundChild = child;
                            break;
                        }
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

        /// <summary>
        /// Takes keyboard and logical focus from the element being edited in the focus scope of
        /// surface and gives it to focusDefault (none when null), so a text box commits its value
        /// before the click that follows acts on it.
        /// </summary>
        public static void RemoveFocus(DependencyObject surface, IInputElement focusDefault, RoutedEventArgs e)
        {
            Keyboard.ClearFocus();
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(surface), focusDefault);
            // Setting logical focus does not move keyboard focus, so focusDefault gets keyboard
            // focus explicitly.
            if (focusDefault != null)
                Keyboard.Focus(focusDefault);
        }
    }
}
