/*
 * Successful encoder Z-signal result that carries an oscillogram and three recorded series.
 * HasOscillogram follows OscillogramData, so callers can tell whether a recording was attached.
 * Save exports the series but not the oscillogram.
 */
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.DTO;
using Caliburn.Micro;
using MathNet.Numerics;
using MathNet.Numerics.Data.Matlab;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Dynamic;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    public class EncoderZSignalTestResult : PropertyChangedBase, ITestResult
    {
        public string Text => LocExtension.GetLocalizedValue<string>("Tests_EncoderZSignalTestResult");

        public AsyncOscillogramData OscillogramData { get; set; }

        public double[] Apxsta { get; set; }

        public double[] Cmms { get; set; }

        public double[] Time { get; set; }

        public bool HasOscillogram => OscillogramData != null;

        /// <summary>
        /// Each series becomes a matrix under the key APXSTA, CMMS or Time, and MatlabWriter puts
        /// all three into one MATLAB file at fileName.
        /// </summary>
        public void Save(string fileName)
        {
            var dict =
                new Dictionary<string, Matrix<double>>
                {
                    {"APXSTA", Apxsta.ToMatrix()},
                    {"CMMS", Cmms.ToMatrix()},
                    {"Time", Time.ToMatrix()},
                };
            MatlabWriter.Write(fileName, dict);
        }
    }
}
