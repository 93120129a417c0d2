/*
 * Bindable settings for one chart axis: its id, title, visible range, auto-range mode, size and
 * grid-line flags. Every setter goes through Caliburn.Micro's Set, which stores the value and
 * raises PropertyChanged only when it differs, so bound views update without extra calls.
 */
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Visuals.Axes;
using Caliburn.Micro;

    namespace QuataTix.Models.BusinessLogic.Oscillography
    {
            public class AxisModel : PropertyChangedBase
            {
                public IRange VisibleRange
                {
                    get => _visibleRange;
                    set => Set(ref _visibleRange, value);
                }

            private IRange _visibleRange;

                /// <summary>
                /// In SciChart, series and annotations refer to an axis by its id, so this value
                /// must match theirs.
                /// </summary>
                public string AxisId
                {
                    get => _axisId;
                    set => Set(ref _axisId, value);
                }

            private string _axisId;
            private double _width;
            private bool _drawMajorGridLines;
            private bool _drawMinorGridLines;

            public string Title
                {
                    get => _title;
                    set => Set(ref _title, value);
                }

            private string _title;

                /// <summary>
                /// Stores SciChart's AutoRange mode as given; this class does not link it to
                /// VisibleRange.
                /// </summary>
                public AutoRange AutoRange
                {
                        get => _autoRange;
                        set => Set(ref _autoRange, value);
                }

            private AutoRange _autoRange;
            private double _height;

            public double Width
            {
                get => _width;
                set => Set(ref _width, value);
            }

            public bool DrawMajorGridLines
            {
                get => _drawMajorGridLines;
                set => Set(ref _drawMajorGridLines, value);
            }

            public bool DrawMinorGridLines
            {
                get => _drawMinorGridLines;
                set => Set(ref _drawMinorGridLines, value);
            }

            public double Height
            {
                get => _height;
                set => Set(ref _height, value);
            }
        }
    }
