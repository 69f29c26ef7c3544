// Stands in for Exocortex.DSP (Ben Houston's DSP library: Complex, Fourier.FFT/FFT2,
// FourierDirection), which no registry serves. Only the members clsFourier and clsGerchbergSaxton
// use are here; the transforms are handed on to MathNet.Numerics 5.0.0. Exocortex's conventions are
// kept: in place, unscaled, lengths powers of two, Forward with the positive exponent
// sum x[n] e^{+2 pi i kn/N}, Backward with the negative one; FFT2's flat array is x-fastest,
// element (x,y) at y*xLength + x.
using System;
using MathNet.Numerics.IntegralTransforms;

namespace Exocortex.DSP
{
    /// <summary>Complex number with public real and imaginary fields.</summary>
    [Serializable]
    public struct Complex
    {
        public double Re;
        public double Im;
    }

    public enum FourierDirection : int
    {
        Forward = 1,
        Backward = -1
    }

    public static class Fourier
    {
        /// <summary>In-place transform of the first length elements; length must be a power of 2.</summary>
        public static void FFT(Complex[] data, int length, FourierDirection direction)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Length < length) throw new ArgumentOutOfRangeException("length", length, "must be at most data.Length");
            CheckPowerOfTwo("length", length);
            Transform(data, length, 1, direction);
        }

        /// <summary>In-place 2-D transform, x-fastest layout; both sizes must be powers of 2.</summary>
        public static void FFT2(Complex[] data, int xLength, int yLength, FourierDirection direction)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Length < xLength * yLength) throw new ArgumentOutOfRangeException("data", data.Length, "must hold xLength * yLength elements");
            CheckPowerOfTwo("xLength", xLength);
            CheckPowerOfTwo("yLength", yLength);
            Transform(data, yLength, xLength, direction);
        }

        private static void CheckPowerOfTwo(string name, int n)
        {
            if (n < 1 || (n & (n - 1)) != 0)
                throw new ArgumentOutOfRangeException(name, n, "must be a power of 2");
        }

        private static void Transform1D(System.Numerics.Complex[] line, FourierDirection direction)
        {
            if (direction == FourierDirection.Forward) global::MathNet.Numerics.IntegralTransforms.Fourier.Forward(line, FourierOptions.NumericalRecipes);
            else global::MathNet.Numerics.IntegralTransforms.Fourier.Inverse(line, FourierOptions.NumericalRecipes);
        }

        // rows x columns, row-major (columns fastest); columns == 1 is the 1-D case.
        private static void Transform(Complex[] data, int rows, int columns, FourierDirection direction)
        {
            int count = rows * columns;
            System.Numerics.Complex[] samples = new System.Numerics.Complex[count];
            for (int i = 0; i < count; i++)
                samples[i] = new System.Numerics.Complex(data[i].Re, data[i].Im);

            // NumericalRecipes = InverseExponent | NoScaling: forward positive exponent, no scaling.
            // MathNet's managed provider has no 2-D transform: rows first (along x), then columns.
            System.Numerics.Complex[] line = new System.Numerics.Complex[columns];
            for (int r = 0; r < rows && columns > 1; r++)
            {
                Array.Copy(samples, r * columns, line, 0, columns);
                Transform1D(line, direction);
                Array.Copy(line, 0, samples, r * columns, columns);
            }
            line = new System.Numerics.Complex[rows];
            for (int c = 0; c < columns && rows > 1; c++)
            {
                for (int r = 0; r < rows; r++) line[r] = samples[r * columns + c];
                Transform1D(line, direction);
                for (int r = 0; r < rows; r++) samples[r * columns + c] = line[r];
            }

            for (int i = 0; i < count; i++)
            {
                data[i].Re = samples[i].Real;
                data[i].Im = samples[i].Imaginary;
            }
        }
    }
}
