// Replacement for Caliburn.Micro's WPF platform (not served): the window manager's contract as
// QuataTix calls it.
namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the view model's view in a window and returns at once.
        /// </summary>
        void ShowWindow(object rootModel);

        /// <summary>
        /// Shows the view model's view in a modal window and returns when it closes.
        /// </summary>
        bool? ShowDialog(object rootModel);
    }
}
