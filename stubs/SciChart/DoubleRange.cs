// Stand-in for SciChart (not served): the ranges the program keeps for its axes and reads back.
// Free of WPF types, so the program's data side runs without PresentationCore.
namespace Abt.Controls.SciChart
{
    /// <summary>
    /// A range of values along an axis.
    /// </summary>
    public interface IRange
    {
    }

    /// <summary>
    /// A range of doubles; callers change the instance they were given, so both bounds are settable.
    /// </summary>
    public class DoubleRange : IRange
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        /// <summary>
        /// Max - Min.
        /// </summary>
        public double Diff => Max - Min;
    }
}
