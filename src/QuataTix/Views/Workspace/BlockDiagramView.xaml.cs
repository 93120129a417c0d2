/*
 * Code-behind for the block diagram view. It only builds its XAML-defined content and adds no
 * state or handlers beyond what LocalizedUserControl provides.
 */
using System.Windows;
using System.Windows.Controls;




using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Model.DataSeries;
using QuataTix.Models;
using Abt.Controls.SciChart.Visuals.RenderableSeries;




namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Логика взаимодействия для BlockDiagramView.xaml
    /// </summary>
    public partial class BlockDiagramView : InternalControls.LocalizedUserControl
    {
        public BlockDiagramView()
            : base()
        {
            InitializeComponent();
        }
    }
}
