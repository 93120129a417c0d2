/*
 * Holds a test's measured and fitted frequency-response curves with four scalar figures, formats a
 * localized summary of the scalars, and writes all of it to a MATLAB file. Save turns each array
 * and scalar into a named matrix and passes the whole dictionary to MatlabWriter in one call.
 */
using QuataTix.Models.DTO;
using Caliburn.Micro;
using MathNet.Numerics.Data.Matlab;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using QuataTix.Models.BusinessLogic.Extensions;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    public class FrequencyResponseResult : PropertyChangedBase, ITestResult
    {
        /// <summary>
        /// The phase margin is shown with 180 added, so a stored -135 appears as 45. The other
        /// three values are formatted unchanged through ToInvariantString(2).
        /// </summary>
        public string Text => string.Format(
            LocExtension.GetLocalizedValue<string>("Tests_FrequencyResponseResult"),
            Bandwidth.ToInvariantString(2),
            (PhaseMargin + 180).ToInvariantString(2),
            PhaseCrossover.ToInvariantString(2),
            AmplitudeMargin.ToInvariantString(2));

        public AsyncOscillogramData OscillogramData { get; set; }

        public bool HasOscillogram => OscillogramData != null;

        public double[] Input { get; set; }

        public string InputName { get; set; }

        public double[] Output { get; set; }

        public string OutputName { get; set; }

        public double[] Frequency { get; set; }

        public double[] Amplitude { get; set; }

        public double[] AmplitudeFitted { get; set; }

        public double[] Phase { get; set; }

        public double[] PhaseFitted { get; set; }

        public double Bandwidth { get; set; }

        public double PhaseMargin { get; set; }

        public double PhaseCrossover { get; set; }

        public double AmplitudeMargin { get; set; }

        public void Save(string fileName)
        {
            // InputName and OutputName become variable names in the file. The initializer uses
            // Add, so a null name, or one equal to another key, throws before anything is written.
            // Scalars also go through ToMatrix, which gives every entry the same matrix type.
            var data = new Dictionary<string, Matrix<double>>
            {
                { InputName, Input.ToMatrix() },
                { OutputName, Output.ToMatrix() },
                { "Amplitude", Amplitude.ToMatrix() },
                { "Phase", Phase.ToMatrix() },
                { "Frequency", Frequency.ToMatrix() },
                { "AmplitudeFitted", AmplitudeFitted.ToMatrix() },
                { "PhaseFitted", PhaseFitted.ToMatrix() },
                { "Bandwidth", Bandwidth.ToMatrix() },
                { "PhaseMargin", PhaseMargin.ToMatrix() },
                { "PhaseCrossover", PhaseCrossover.ToMatrix() },
                { "AmplitudeMargin", AmplitudeMargin.ToMatrix() }
            };


            MatlabWriter.Write(fileName, data);
        }
    }
}
