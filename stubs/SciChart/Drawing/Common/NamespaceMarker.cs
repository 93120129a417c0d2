// Stand-in for SciChart (not served): the program imports this namespace but uses nothing from it;
// this type only makes the namespace exist.
namespace Abt.Controls.SciChart.Drawing.Common
{
    internal static class NamespaceMarker
    {
    }
}
