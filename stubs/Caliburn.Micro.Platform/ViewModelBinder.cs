// Replacement for Caliburn.Micro's WPF platform (not served): binds a view to its view model and
// applies the name conventions the views rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Makes the view model the view's DataContext, attaches the view to it and, once per view,
    /// applies the conventions to the elements named in the view's XAML:
    /// a button or menu item whose name is a parameterless method of the view model calls it on
    /// click, and a content control whose name is a property of the view model shows that
    /// property's view model (<see cref="View.ModelProperty"/>).
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly DependencyProperty ConventionsAppliedProperty =
            DependencyProperty.RegisterAttached("ConventionsApplied", typeof(bool), typeof(ViewModelBinder),
                new PropertyMetadata(false));

        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view, or a generated window around it.</param>
        /// <param name="context">The view context.</param>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (View.GetFirstNonGeneratedView(view) is FrameworkElement element
                && !(bool)element.GetValue(ConventionsAppliedProperty))
            {
                ApplyConventions(viewModel, element);
                element.SetValue(ConventionsAppliedProperty, true);
            }

            if (view is FrameworkElement frameworkElement)
            {
                frameworkElement.DataContext = viewModel;
            }

            (viewModel as IViewAware)?.AttachView(view, context);
        }

        private static void ApplyConventions(object viewModel, FrameworkElement element)
        {
            // The names are those of the XAML that defines the element (its own or its window's).
            DependencyObject scopeOwner = element;
            while (scopeOwner != null && NameScope.GetNameScope(scopeOwner) == null)
            {
                scopeOwner = LogicalTreeHelper.GetParent(scopeOwner);
            }

            if (!(scopeOwner != null
                && NameScope.GetNameScope(scopeOwner) is IEnumerable<KeyValuePair<string, object>> namedElements))
            {
                return;
            }

            var modelType = viewModel.GetType();
            foreach (var namedElement in namedElements.ToList())
            {
                if (namedElement.Value is ButtonBase button
                    && modelType.GetMethod(namedElement.Key, Type.EmptyTypes) is { } method)
                {
                    button.Click += (sender, e) => method.Invoke(viewModel, null);
                }
                else if (namedElement.Value is MenuItem menuItem
                         && modelType.GetMethod(namedElement.Key, Type.EmptyTypes) is { } menuMethod)
                {
                    menuItem.Click += (sender, e) => menuMethod.Invoke(viewModel, null);
                }
                else if (namedElement.Value is ContentControl contentControl
                         && modelType.GetProperty(namedElement.Key) != null)
                {
                    BindingOperations.SetBinding(contentControl, View.ModelProperty, new Binding(namedElement.Key));
                }
            }
        }
    }
}
