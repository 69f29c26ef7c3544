// Stands in for FFTWSharp (the P/Invoke wrapper of the native FFTW3 library), which no registry
// serves. Only the members clsFourier calls are here, and managed code does the work: buffers are
// unmanaged memory holding interleaved complex doubles (re, im); a plan remembers its sizes,
// buffers and direction, and execute hands the transform on to MathNet.Numerics 5.0.0. FFTW's
// conventions are kept: any length, Forward with the negative exponent, Backward with the positive
// one, no scaling, 2-D data row-major (C order, ny fastest); planning never touches the data.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MathNet.Numerics.IntegralTransforms;

namespace FFTWSharp
{
    public enum fftw_direction : int
    {
        Forward = -1,
        Backward = 1
    }

    [Flags]
    public enum fftw_flags : uint
    {
        Estimate = 1u << 6
    }

    public static class fftw
    {
        private class Plan
        {
            public int Rows;
            public int Columns;
            public IntPtr Input;
            public IntPtr Output;
            public fftw_direction Direction;
        }

        private static readonly Dictionary<long, Plan> plans = new Dictionary<long, Plan>();
        private static long nextPlan = 1;

        /// <summary>Allocates length bytes of unmanaged memory.</summary>
        public static IntPtr malloc(int length) { return Marshal.AllocHGlobal(length); }

        public static void free(IntPtr mem) { Marshal.FreeHGlobal(mem); }

        /// <summary>Plans a complex 1-D transform of n points (input may equal output).</summary>
        public static IntPtr dft_1d(int n, IntPtr input, IntPtr output, fftw_direction direction, fftw_flags flags)
        {
            return MakePlan(1, n, input, output, direction);
        }

        /// <summary>Plans a complex 2-D transform of nx-by-ny points, row-major with ny fastest.</summary>
        public static IntPtr dft_2d(int nx, int ny, IntPtr input, IntPtr output, fftw_direction direction, fftw_flags flags)
        {
            return MakePlan(nx, ny, input, output, direction);
        }

        public static void execute(IntPtr plan)
        {
            Plan p;
            lock (plans)
            {
                if (!plans.TryGetValue(plan.ToInt64(), out p)) throw new ArgumentException("Unknown FFTW plan.", "plan");
            }
            int count = p.Rows * p.Columns;
            double[] buffer = new double[2 * count];
            Marshal.Copy(p.Input, buffer, 0, buffer.Length);
            System.Numerics.Complex[] samples = new System.Numerics.Complex[count];
            for (int i = 0; i < count; i++) samples[i] = new System.Numerics.Complex(buffer[2 * i], buffer[2 * i + 1]);

            // MathNet's forward exponent is negative like FFTW's; NoScaling leaves both directions
            // unscaled. Its managed provider has no 2-D transform: rows first, then columns.
            System.Numerics.Complex[] line = new System.Numerics.Complex[p.Columns];
            for (int r = 0; r < p.Rows && p.Columns > 1; r++)
            {
                Array.Copy(samples, r * p.Columns, line, 0, p.Columns);
                Transform1D(line, p.Direction);
                Array.Copy(line, 0, samples, r * p.Columns, p.Columns);
            }
            line = new System.Numerics.Complex[p.Rows];
            for (int c = 0; c < p.Columns && p.Rows > 1; c++)
            {
                for (int r = 0; r < p.Rows; r++) line[r] = samples[r * p.Columns + c];
                Transform1D(line, p.Direction);
                for (int r = 0; r < p.Rows; r++) samples[r * p.Columns + c] = line[r];
            }

            for (int i = 0; i < count; i++)
            {
                buffer[2 * i] = samples[i].Real;
                buffer[2 * i + 1] = samples[i].Imaginary;
            }
            Marshal.Copy(buffer, 0, p.Output, buffer.Length);
        }

        private static void Transform1D(System.Numerics.Complex[] line, fftw_direction direction)
        {
            if (direction == fftw_direction.Forward) Fourier.Forward(line, FourierOptions.NoScaling);
            else Fourier.Inverse(line, FourierOptions.NoScaling);
        }

        public static void destroy_plan(IntPtr plan)
        {
            lock (plans) { plans.Remove(plan.ToInt64()); }
        }

        /// <summary>FFTW frees its planner state here; the managed plans hold none.</summary>
        public static void cleanup() { }

        private static IntPtr MakePlan(int rows, int columns, IntPtr input, IntPtr output, fftw_direction direction)
        {
            if (rows < 1 || columns < 1) throw new ArgumentOutOfRangeException("n", "FFTW sizes must be positive.");
            lock (plans)
            {
                long id = nextPlan++;
                plans[id] = new Plan { Rows = rows, Columns = columns, Input = input, Output = output, Direction = direction };
                return new IntPtr(id);
            }
        }
    }
}
