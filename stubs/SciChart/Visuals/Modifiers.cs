// Stand-in for SciChart (not served): chart modifiers, plain (presentation only); they hold their
// children and lines and react to nothing.
using System.Collections.ObjectModel;
using System.Windows.Markup;
using Abt.Controls.SciChart.Visuals.Annotations;

namespace Abt.Controls.SciChart.Visuals
{
    public abstract class ChartModifierBase
    {
    }

    /// <summary>
    /// Several modifiers set on one surface.
    /// </summary>
    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }

    /// <summary>
    /// Holds the vertical lines that slice the chart.
    /// </summary>
    public class VerticalSliceModifier : ChartModifierBase
    {
        public ObservableCollection<VerticalLineAnnotation> VerticalLines { get; } = new ObservableCollection<VerticalLineAnnotation>();
    }
}
