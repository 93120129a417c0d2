/*
 * Smooths a series by least-squares fitting a seventh-degree polynomial and evaluating it back at
 * the sample positions. Fit(x, y) fits through MathNet's QR regression, and PolyVal samples the
 * fitted function at each x. The extension Fit(y) uses the indices 0, 1, 2, … as x. The
 * degree-taking PolyFit solves the same least-squares problem directly with a thin QR
 * decomposition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using MathNet.Numerics.LinearRegression;

namespace QuataTix.Models.BusinessLogic.Math
{
    public static class Approximation
    {
        /// <summary>
        /// Each row of the matrix is 1, x, x², … x^degree. With A = QR, the coefficients are
        /// R⁻¹Qᵀy, returned lowest power first.
        /// </summary>
        private static double[] PolyFit(double[] x, double[] y, int degree)
        {
            var matrix = new DenseMatrix(x.Length, degree + 1);

            for (var i = 0; i < matrix.RowCount; i++)
            {
                for (var j = 0; j <= degree; j++)
                {
                    matrix[i, j] = System.Math.Pow(x[i], j);
                }
            }

            var points = new DenseVector(y).ToColumnMatrix();

            var matrixR = matrix.QR(QRMethod.Thin).R;

            matrixR = matrixR.SubMatrix(0, degree + 1, 0, degree + 1);
            var matrixQ = matrix.Multiply(matrixR.Inverse());

            return matrixR.Inverse().Multiply(matrixQ.TransposeThisAndMultiply(points)).Column(0).ToArray();
        }

        private static Func<double, double> PolyFit(double[] x, double[] y)
        {
            var equation = MathNet.Numerics.Fit.Polynomial(x, y, 7, DirectRegressionMethod.QR);
            return z => Polynomial.Evaluate(z, equation);
        }

        private static double[] PolyVal(Func<double, double> func, IReadOnlyList<double> x)
        {
            var len = x.Count;
            var y = new double[len];

            for (var j = 0; j < len; j++)
            {
                y[j] = func.Invoke(x[j]);
            }

            return y;
        }

        public static double[] Fit(double[] x, double[] y)
        {
            // The fit is evaluated at the same x, so the result has one smoothed value per input
            // point.
            return PolyVal(PolyFit(x, y), x);
        }

        public static double[] Fit(this double[] y)
        {
            return Fit(Enumerable.Range(0, y.Length).Select(d => (double)d).ToArray(), y);
        }
    }
}
