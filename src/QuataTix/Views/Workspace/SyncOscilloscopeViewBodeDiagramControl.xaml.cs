using System.Windows;
using QuataTix.ViewModels.Workspace;
using QuataTix.Views.InternalControls;

namespace QuataTix.Views.Workspace
{
    /// <summary>
    /// Interaction logic for SyncOscilloscopeViewBodeDiagramControl.xaml
    /// </summary>
    public partial class SyncOscilloscopeViewBodeDiagramControl
    {
        public SyncOscilloscopeViewBodeDiagramControl()
        {
            InitializeComponent();
        }

        private void OnSaveResponsesClick(object sender, RoutedEventArgs e) =>
            (DataContext as SyncOscilloscopeViewModel)?.SaveResponses();

        /// <summary>
        /// Зависимое свойство, отвечающее за определение контролом максимальной ширины диаграммы
        /// </summary>
        public static readonly DependencyProperty MaxDynamicWidthProperty = DependencyProperty.Register(
            "MaxDynamicWidth",
            typeof(double),
            typeof(SyncOscilloscopeViewBodeDiagramControl),
            new UIPropertyMetadata(400.0, MaxWidthChanged));

        /// <summary>
        /// Коллбэк изменения ширины диаграммы
        /// </summary>
        /// <param name="d">контрол</param>
        /// <param name="e">новое значение</param>
        private static void MaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //определяем экземпляр
            var source = (SyncOscilloscopeViewBodeDiagramControl)d;
            //получаем новое значение
            var maxDynamicWidth = (double)e.NewValue;

            //если ширина не положительна, то максимальная ширина колонки обнуляется
            if (!(maxDynamicWidth > 0)) source.MainColumn.MaxWidth = 0;
            else source.MainColumn.MaxWidth = maxDynamicWidth;
        }

        /// <summary>
        /// Свойство ширины диаграммы
        /// </summary>
        public object MaxDynamicWidth
        {
            get => (double)GetValue(MaxDynamicWidthProperty);
            set => SetValue(MaxDynamicWidthProperty, value);
        }
    }
}
