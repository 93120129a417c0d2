// Stand-in for MahApps.Metro (not served): a plain text box for numbers.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A number entry field, shown as a plain text box.
    /// </summary>
    public class NumericUpDown : TextBox
    {
    }
}
