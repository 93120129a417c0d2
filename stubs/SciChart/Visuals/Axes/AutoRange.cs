// Stand-in for SciChart (not served): when an axis fits its range to the data. Free of WPF types.
namespace Abt.Controls.SciChart.Visuals.Axes
{
    public enum AutoRange
    {
        Never
    }
}
