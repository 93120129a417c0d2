// Stand-in for MahApps.Metro (not served): the window buttons control, styled by resource key.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The minimize, maximize and close buttons of a <see cref="MetroWindow"/>.
    /// </summary>
    public class WindowButtonCommands : Control
    {
    }
}
