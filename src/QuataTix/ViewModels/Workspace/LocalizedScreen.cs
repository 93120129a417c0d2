/*
 * Caliburn.Micro screen base that calls CheckLocale on its view once attached, when the view is a
 * LocalizedUserControl.
 */
using Caliburn.Micro;
using QuataTix.Views.InternalControls;

namespace QuataTix.ViewModels.Workspace
{
    public class LocalizedScreen : Screen
    {
        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            var control = view as LocalizedUserControl;
            control?.CheckLocale();
        }
    }
}
