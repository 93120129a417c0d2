// Stand-in for SciChart (not served): the XAML namespace the views use for the chart types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "Abt.Controls.SciChart.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "Abt.Controls.SciChart.Visuals.Annotations")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "Abt.Controls.SciChart.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "Abt.Controls.SciChart.Visuals.RenderableSeries")]
