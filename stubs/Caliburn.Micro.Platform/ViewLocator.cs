// Replacement for Caliburn.Micro's WPF platform (not served): finds a view model's view by the
// naming convention.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds the view of a view model: <c>N.ViewModels.X.YViewModel</c> is shown by
    /// <c>N.Views.X.YView</c> in the same assembly.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// Returns the view type for the view model type, or null if the assembly has none.
        /// </summary>
        /// <param name="modelType">The view model type.</param>
        /// <param name="displayLocation">Where the view is to be shown (not used).</param>
        /// <param name="context">The view context (not used).</param>
        public static Type LocateTypeForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewTypeName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            if (viewTypeName.EndsWith("ViewModel"))
            {
                viewTypeName = viewTypeName.Substring(0, viewTypeName.Length - "Model".Length);
            }

            return modelType.Assembly.GetType(viewTypeName);
        }

        /// <summary>
        /// Returns the view for the model: the view the model already holds if it is free to show
        /// (an open window, or an element without a parent or already in
        /// <paramref name="displayLocation"/>), otherwise a new instance of the located view type.
        /// </summary>
        internal static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            var cachedView = (model as IViewAware)?.GetView(context);
            if (cachedView is Window window ? window.IsVisible
                : cachedView is FrameworkElement element && (element.Parent == null || element.Parent == displayLocation))
            {
                return (UIElement)cachedView;
            }

            var viewType = LocateTypeForModelType(model.GetType(), displayLocation, context);
            return viewType == null
                ? new TextBlock { Text = $"Cannot find view for {model.GetType()}." }
                : (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
