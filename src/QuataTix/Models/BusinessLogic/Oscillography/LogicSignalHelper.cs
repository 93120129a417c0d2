/*
 * Builds the SciChart pieces for one logic-signal strip: a fixed-range Y axis, a digital line
 * series, a baseline annotation and a name label. All four are tied together only by the integer
 * id, which each factory turns into the same YAxisId string, so callers must pass one id to every
 * factory for a given strip. The rollover marker template is parsed once when the class is first
 * used and the same instance is handed to every series.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Numerics;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Visuals.RenderableSeries;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public static class LogicSignalHelper
    {
        private static readonly Color LogicSeriesColor = Color.FromRgb(229, 57, 53);
        private static readonly Color HorizontalLineColor = Color.FromRgb(179, 232, 246);
        /// <summary>
        /// Parsed from TemplateText in the static constructor. Its rectangle has a transparent
        /// fill, so the rollover marker it gives each series draws nothing visible.
        /// </summary>
        private static readonly ControlTemplate MarkerTemplate;
        private const string TemplateText =
@"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><Rectangle Fill = ""Transparent"" Height = ""50"" Width = ""3"" /></ControlTemplate>";

        static LogicSignalHelper()
        {
            MarkerTemplate = (ControlTemplate)XamlReader.Parse(TemplateText);
        }

        /// <summary>
        /// Uses AutoRange.Never with a visible range of -0.3 to 2.2, so the scale never follows the
        /// data. The baseline at -0.3 and the label at 2.15 both fall inside this range. A width of
        /// 0 keeps the axis from taking horizontal space.
        /// </summary>
        public static AxisModel CreateAxisModel(int id)
        {
            return new AxisModel
            {
                AutoRange = AutoRange.Never,
                VisibleRange = new DoubleRange(-0.3, 2.2),
                AxisId = id.ToString(),
                Title = string.Empty,
                Width = 0,
                Height = 60,
                DrawMajorGridLines = false,
                DrawMinorGridLines = false
            };
        }

        /// <summary>
        /// The YAxisId must match the id given to CreateAxisModel, or the series has no axis to
        /// plot against. IsDigitalLine draws steps between samples rather than slopes.
        /// </summary>
        public static FastLineRenderableSeries CreateSeries(IXyDataSeries<double, byte> data, int id)
        {
            return new FastLineRenderableSeries
            {
                IsDigitalLine = true,
                AntiAliasing = false, 
                DataSeries = data, 
                ResamplingMode = ResamplingMode.Auto,
                SeriesColor = LogicSeriesColor,
                StrokeThickness = 2, 
                YAxisId = id.ToString(),
                Name = data.SeriesName,
                RolloverMarkerTemplate = MarkerTemplate
            };
        }

        /// <summary>
        /// Y1 of -0.3 equals the axis model's lower visible bound, so the line runs along the
        /// bottom edge of the strip.
        /// </summary>
        public static HorizontalLineAnnotation CreateHorizontalLine(int id)
        {
            return new HorizontalLineAnnotation
            {
                ShowLabel = false, 
                Stroke = new SolidColorBrush(HorizontalLineColor), 
                StrokeThickness = 1, 
                HorizontalAlignment = HorizontalAlignment.Stretch,
                YAxisId = id.ToString(), 
                Y1 = -0.3
            };
        }

        /// <summary>
        /// With RelativeX and X1 of 0, the label is pinned to the left edge whatever the X zoom. Y1
        /// of 2.15 with a top anchor sits it just under the 2.2 upper bound.
        /// </summary>
        public static TextAnnotation CreateSeriesLabel(string name, string tooltip, int id)
        {
            return new TextAnnotation
            {
                AnnotationCanvas = AnnotationCanvas.AboveChart,
                HorizontalAlignment = HorizontalAlignment.Stretch, 
                HorizontalAnchorPoint = HorizontalAnchorPoint.Left, 
                VerticalAnchorPoint = VerticalAnchorPoint.Top,
                CoordinateMode = AnnotationCoordinateMode.RelativeX,
                Foreground = Brushes.Black, 
                ToolTip = tooltip, 
                Text = name, 
                YAxisId = id.ToString(), 
                Y1 = 2.15, 
                X1 = 0d
            };
        }
    }
}
