using System.Collections.Generic;
using System.Linq;
using Abt.Controls.SciChart;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    /// <summary>
    /// Units and chart ranges of the functional generator screen.
    /// </summary>
    public static class FunctionalGeneratorSettingsHelper
    {
        /// <summary>
        /// One list per IIP1..IIP4. The unit code n written to IIPnU multiplies the 16-bit value by
        /// 10^n; code 0, the value as it is, is in every list because the safe settings use it.
        /// </summary>
        public static List<InternalInstructionParameterUnit>[] GetInternalInstructionUnits()
        {
            return Enumerable.Range(0, 4)
                .Select(i => new List<InternalInstructionParameterUnit>
                {
                    new InternalInstructionParameterUnit { Value = 0, Name = "×1" },
                    new InternalInstructionParameterUnit { Value = 1, Name = "×10" },
                    new InternalInstructionParameterUnit { Value = 2, Name = "×100" },
                    new InternalInstructionParameterUnit { Value = 3, Name = "×1000" }
                })
                .ToArray();
        }

        /// <summary>
        /// The time axis spans the series exactly.
        /// </summary>
        public static DoubleRange GetXRange(IList<double> values)
        {
            return new DoubleRange(values.Min(), values.Max());
        }

        /// <summary>
        /// The value axis leaves a tenth of the span free above and below, or 1 when the signal
        /// is flat, so the signal does not lie on the chart's edge.
        /// </summary>
        public static DoubleRange GetYRange(IList<double> values)
        {
            var min = values.Min();
            var max = values.Max();
            var margin = max > min ? (max - min) / 10 : 1;
            return new DoubleRange(min - margin, max + margin);
        }
    }
}
