// Stand-in for SciChart (not served): how a renderable series thins its points. Free of WPF types.
namespace Abt.Controls.SciChart.Numerics
{
    public enum ResamplingMode
    {
        Auto
    }
}
