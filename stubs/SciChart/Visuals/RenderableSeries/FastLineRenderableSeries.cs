// Stand-in for SciChart (not served): the series a surface draws, plain (presentation only).
using System.Windows.Controls;
using System.Windows.Media;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Numerics;
using Abt.Controls.SciChart.Visuals.Axes;

namespace Abt.Controls.SciChart.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }

        IAxis YAxis { get; set; }

        bool IsVisible { get; set; }
    }

    /// <summary>
    /// A series drawn as a line through its points.
    /// </summary>
    public class FastLineRenderableSeries : IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }

        public IAxis YAxis { get; set; }

        public bool IsVisible { get; set; } = true;

        public string Name { get; set; }

        public string YAxisId { get; set; }

        public Color SeriesColor { get; set; } = Colors.Black;

        public int StrokeThickness { get; set; } = 1;

        public bool IsDigitalLine { get; set; }

        public bool AntiAliasing { get; set; }

        public ResamplingMode ResamplingMode { get; set; }

        public ControlTemplate RolloverMarkerTemplate { get; set; }
    }
}
