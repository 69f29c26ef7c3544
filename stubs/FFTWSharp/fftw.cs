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
        Measure = 0,
        DestroyInput = 1,
        Unaligned = 2,
        ConserveMemory = 4,
        Exhaustive = 8,
        PreserveInput = 16,
        Patient = 32,
        Estimate = 64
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

            // MathNet's forward exponent is negative like FFTW's; NoScaling leaves both directions unscaled.
            if (p.Rows == 1)
            {
                if (p.Direction == fftw_direction.Forward) Fourier.Forward(samples, FourierOptions.NoScaling);
                else Fourier.Inverse(samples, FourierOptions.NoScaling);
            }
            else
            {
                if (p.Direction == fftw_direction.Forward) Fourier.Forward2D(samples, p.Rows, p.Columns, FourierOptions.NoScaling);
                else Fourier.Inverse2D(samples, p.Rows, p.Columns, FourierOptions.NoScaling);
            }

            for (int i = 0; i < count; i++)
            {
                buffer[2 * i] = samples[i].Real;
                buffer[2 * i + 1] = samples[i].Imaginary;
            }
            Marshal.Copy(buffer, 0, p.Output, buffer.Length);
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
