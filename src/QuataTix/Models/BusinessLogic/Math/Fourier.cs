/*
 * Computes a discrete Fourier transform from its definition, X[k] = Σ x[t]·e^(-2πi·t·k/n), in
 * O(n²) time. The real-valued overload converts its input with ToComplex and keeps what TakeHalf
 * returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Math
{
    public static class Fourier
    {
        public static IEnumerable<Complex> DiscreteTransform(Complex[] input)
        {
            var size = input.Length;
            var output = new Complex[size];

            for (var i = 0; i < size; i++)
            {
                Complex z = 0;
                for (var t = 0; t < size; t++)
                {
                    // Example: with n = 4, bin 1 at t = 2 uses an angle of π.
                    var d = 2.0 * System.Math.PI * t * i / size;
                    z += input[t] * Complex.Exp(new Complex(0, -d));
                }
                output[i] = z;
            }

            return output;
        }

        public static Complex[] DiscreteTransform(IEnumerable<double> input)
        {
            var raw = input.ToComplex();
            var transformed = DiscreteTransform(raw);
            return transformed.TakeHalf().ToArray();
        }
    }
}
