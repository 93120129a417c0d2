// Stand-in for SciChart (not served): how a data series looks up an X value. Free of WPF types.
namespace Abt.Controls.SciChart
{
    public enum SearchMode
    {
        /// <summary>
        /// The index of the X value closest to the one looked up.
        /// </summary>
        Nearest
    }
}
