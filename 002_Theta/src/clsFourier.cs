using System;
using System.Linq;
using Exocortex.DSP;
using System.Data;

namespace Theta
{
    public class clsFourier
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public clsFourier() { }

        /// <summary>
        /// Calculate the discrete fourier transform on a 1-dimensional data in the order given.   This uses double precision
        /// real numbers as input, and returns double precision complex numbers
        /// </summary>
        /// <param name="a">Real, 1-dimensional double-precision, vector input</param>
        /// <param name="direction">Forward or backward transform</param>
        /// <param name="swap">Swap left/right and up/down</param>
        /// <returns>COmplex 1-dimensional double-precision array output</returns>
        public static clsComplex[] FFT(double[] a, TransformDirection direction, bool swap)
        {
            // Works for any length, but the swapped path below fills every slot only when npts is
            // even. With an odd length the last element is never assigned.
            int npts = a.Length;
            Exocortex.DSP.Complex[] c = new Exocortex.DSP.Complex[npts];

            // Only the real parts are written. The imaginary parts keep the zero default of the
            // freshly allocated struct array.
            for (int i = 0; i < npts; i++)
            { c[i].Re = a[i]; }

            if (direction == TransformDirection.Forward)
            { Exocortex.DSP.Fourier.FFT(c, c.Length, FourierDirection.Forward); }
            else
            { Exocortex.DSP.Fourier.FFT(c, c.Length, FourierDirection.Backward); }

            //Convert output data to standard Complex type and put into array
            clsComplex[] d = new clsComplex[npts];

            // The swap exchanges the two halves so that index 0 moves to the middle. Example: for
            // npts = 4 the output is c[2], c[3], c[0], c[1].
            if (swap)
            {
                // Integer division sets the half width, so with odd npts the loop covers only the
                // first 2*(npts/2) outputs.
                for (int j = 0; j < npts / 2; j++)
                {
                    d[j] = new clsComplex(c[j + (npts / 2)].Re, c[j + (npts / 2)].Im);
                    d[j + (npts / 2)] = new clsComplex(c[j].Re, c[j].Im);
                }
            }
            else
            {
                for (int j = 0; j < npts; j++)
                { d[j] = new clsComplex(c[j].Re, c[j].Im); }
            }

            //Pass back the transformed array
            return d;
        }

        /// <summary>
        /// Calculate the discrete fourier transform on a 1-dimensional data in the order given.   This uses double precision
        /// complex numbers as input, and returns double precision complex numbers
        /// </summary>
        /// <param name="a">Complex, 1-dimensional double-precision, vector input</param>
        /// <returns>Complex 1-dimensional double-precision array output</returns>
        public static clsComplex[] FFT(clsComplex[] a, TransformDirection direction, bool swap)
        {
            // Same layout and swap rules as the real-input overload. Only the copy-in step
            // differs.
            int npts = a.Length;
            Exocortex.DSP.Complex[] c = new Exocortex.DSP.Complex[npts];

            for (int i = 0; i < npts; i++)
            { c[i].Re = a[i].RealPart; c[i].Im = a[i].ImagPart; }

            if (direction == TransformDirection.Forward)
            { Exocortex.DSP.Fourier.FFT(c, c.Length, FourierDirection.Forward); }
            else
            { Exocortex.DSP.Fourier.FFT(c, c.Length, FourierDirection.Backward); }

            //Convert output data to standard Complex type and put into array
            clsComplex[] d = new clsComplex[npts];

            if (swap)
            {
                for (int j = 0; j < npts / 2; j++)
                {
                    d[j] = new clsComplex(c[j + (npts / 2)].Re, c[j + (npts / 2)].Im);
                    d[j + (npts / 2)] = new clsComplex(c[j].Re, c[j].Im);
                }
            }
            else
            {
                for (int j = 0; j < npts; j++)
                { d[j] = new clsComplex(c[j].Re, c[j].Im); }
            }

            //Pass back the transformed array
            return d;
        }

        /// <summary>
        /// Calculate the discrete fourier transform on a 2-dimensional data in the order given.   This uses double precision
        /// real numbers as input, and returns double precision complex numbers
        /// </summary>
        /// <param name="a">Real, 2-dimensional double-precision, vector input</param>
        /// <param name="direction">Forward or backward transform</param>
        /// <param name="swap">Swap left/right and up/down</param>
        /// <returns>2-dimensional double-precision array output</returns>
        public static clsComplex[,] FFT(double[,] a, TransformDirection direction, bool swap)
        {
            // We need to copy over to an array of Complex type here.   We could probably
            // boost performance by writing our stuff to use the Complex type defined in this math library.
            int n1 = a.GetLength(0);
            // The flat buffer has i (the first index) varying fastest, so element [i, j] sits at
            // j*n1 + i. n1 is passed as the first FFT2 dimension to match that layout.
            int n2 = a.GetLength(1);
            // Element order must match the indexing used in the copy-out below. Changing one
            // without the other scrambles the result.
            Exocortex.DSP.Complex[] c = new Exocortex.DSP.Complex[n1 * n2];

            for (int j = 0; j < n2; j++)
            {
                for (int i = 0; i < n1; i++)
                { c[j * n1 + i].Re = a[i, j]; }
            }

            if (direction == TransformDirection.Forward)
            { Exocortex.DSP.Fourier.FFT2(c, n1, n2, FourierDirection.Forward); }
            else
            { Exocortex.DSP.Fourier.FFT2(c, n1, n2, FourierDirection.Backward); }

            //Convert output data to standard Complex type and put into array
            clsComplex[,] d = new clsComplex[n1, n2];

            // The quadrant swap moves the zero-frequency corner to [n1/2, n2/2]. It covers the
            // whole array only when both sizes are even.
            if (swap)
            {
                for (int j = 0; j < n2 / 2; j++)
                {
                    for (int i = 0; i < n1 / 2; i++)
                    {
                        // upper left goes to lower right
                        d[i, j] = new clsComplex(c[(j + (n2 / 2)) * n1 + (i + (n1 / 2))].Re, c[(j + (n2 / 2)) * n1 + (i + (n1 / 2))].Im);
                        // lower left goes to upper right
                        d[i + (n1 / 2), j] = new clsComplex(c[(j + (n2 / 2)) * n1 + i].Re, c[(j + (n2 / 2)) * n1 + i].Im);
                        // upper right goes to lower left
                        d[i, j + (n2 / 2)] = new clsComplex(c[j * n1 + (i + (n1 / 2))].Re, c[j * n1 + (i + (n1 / 2))].Im);
                        // lower right goes to upper left
                        d[i + (n1 / 2), j + (n2 / 2)] = new clsComplex(c[j * n1 + i].Re, c[j * n1 + i].Im);
                    }
                }
            }
            else
            {
                // Unswapped output keeps the transform's native corner-origin ordering.
                for (int j = 0; j < n2; j++)
                {
                    for (int i = 0; i < n1; i++)
                    { d[i, j] = new clsComplex(c[j * n1 + i].Re, c[j * n1 + i].Im); }
                }
            }

            //Pass back the transformed array
            return d;
        }

        /// <summary>
        /// Calculate the discrete fourier transform on a 2-dimensional data in the order given.   This uses double precision
        /// complex numbers as input, and returns double precision complex numbers
        /// </summary>
        /// <param name="a">Complex, 2-dimensional double-precision, vector input</param>
        /// <returns>Complex 2-dimensional double-precision array output</returns>
        public static clsComplex[,] FFT(clsComplex[,] a, TransformDirection direction, bool swap)
        {
            // We need to copy over to an array of Complex type here.   We could probably
            // boost performance by writing our stuff to use the Complex type defined in this math library.
            int n1 = a.GetLength(0);
            // Same flat layout as the real-input overload: i varies fastest and [i, j] maps to
            // j*n1 + i.
            int n2 = a.GetLength(1);
            Exocortex.DSP.Complex[] c = new Exocortex.DSP.Complex[n1 * n2];

            for (int j = 0; j < n2; j++)
            {
                for (int i = 0; i < n1; i++)
                { c[j * n1 + i].Re = a[i, j].RealPart; c[j * n1 + i].Im = a[i, j].ImagPart; }
            }

            if (direction == TransformDirection.Forward)
            { Exocortex.DSP.Fourier.FFT2(c, n1, n2, FourierDirection.Forward); }
            else
            { Exocortex.DSP.Fourier.FFT2(c, n1, n2, FourierDirection.Backward); }

            //Convert output data to standard Complex type and put into array
            clsComplex[,] d = new clsComplex[n1, n2];

            // Same quadrant exchange as the real-input 2D overload. It is complete only for even
            // n1 and n2.
            if (swap)
            {
                for (int j = 0; j < n2 / 2; j++)
                {
                    for (int i = 0; i < n1 / 2; i++)
                    {
                        // upper left goes to lower right
                        d[i, j] = new clsComplex(c[(j + (n2 / 2)) * n1 + (i + (n1 / 2))].Re, c[(j + (n2 / 2)) * n1 + (i + (n1 / 2))].Im);
                        // lower left goes to upper right
                        d[i + (n1 / 2), j] = new clsComplex(c[(j + (n2 / 2)) * n1 + i].Re, c[(j + (n2 / 2)) * n1 + i].Im);
                        // upper right goes to lower left
                        d[i, j + (n2 / 2)] = new clsComplex(c[j * n1 + (i + (n1 / 2))].Re, c[j * n1 + (i + (n1 / 2))].Im);
                        // lower right goes to upper left
                        d[i + (n1 / 2), j + (n2 / 2)] = new clsComplex(c[j * n1 + i].Re, c[j * n1 + i].Im);
                    }
                }
            }
            else
            {
                for (int j = 0; j < n2; j++)
                {
                    for (int i = 0; i < n1; i++)
                    { d[i, j] = new clsComplex(c[j * n1 + i].Re, c[j * n1 + i].Im); }
                }
            }

            //Pass back the transformed array
            return d;

        }

        /// <summary>
        /// Builds a 2nr x 2nc array whose four quadrants are the image and its mirror images.
        /// Example: a 2x3 image gives a 4x6 result, with the top-right block flipped left/right,
        /// the bottom-left flipped up/down, and the bottom-right flipped both ways.
        /// </summary>
        public static double[,] FourierQuad(double[,] img)
        {
            //Mirror the image into four quadrants of an array twice its size in each direction.
            int nr = img.GetLength(0);
            int nc = img.GetLength(1);

            double[,] img_out = new double[2 * nr, 2 * nc];

            for (int ii = 0; ii < nc; ii++)
            {
                for (int jj = 0; jj < nr; jj++)
                {
                    img_out[jj, ii] = img[jj, ii];
                    // Column nc - 1 - ii reverses the column order, so the seam between the halves
                    // repeats the edge column.
                    img_out[jj, ii + nc] = img[jj, nc - 1 - ii];
                    img_out[jj + nr, ii] = img[nr - 1 - jj, ii];
                    img_out[jj + nr, ii + nc] = img[nr - 1 - jj, nc - 1 - ii];
                }
            }

            return img_out;
        }

        /// <summary>
        /// One-dimensional FFTW.
        /// </summary>
        /// <param name="data">Data to transform.</param>
        /// <param name="direction">Forward transform?.</param>
        /// <param name="swap">Swap left/right?.</param>
        /// <returns>Transformed array.</returns>
        public static clsComplex[] FFTW(double[] data, TransformDirection direction, bool swap)
        {
            // Convert data to Complex type and then use that version of the method.
            int npts = data.Length;

            // The imaginary part is set to zero explicitly, so the complex path sees a purely real
            // signal.
            clsComplex[] data_complex = new clsComplex[npts];
            for (int i = 0; i < npts; i++)
            { data_complex[i] = new clsComplex(data[i], 0.0); }

            return HandleFFTW(data_complex, direction, swap);
        }

        /// <summary>
        /// FFTW for complex data.
        /// </summary>
        /// <param name="data">Data to transform.</param>
        /// <param name="direction">Forward transform?.</param>
        /// <param name="swap">Swap left/right?.</param>
        /// <returns>Transformed array.</returns>
        public static clsComplex[] FFTW(clsComplex[] data, TransformDirection direction, bool swap)
        {
            return HandleFFTW(data, direction, swap);
        }

        /// <summary>
        /// Perform a 1-dimensional FFT from a specified data type (Complex), and then return the result in cartesian order or
        /// in standard swapped order that FFTW gives back
        /// </summary>
        /// <param name="data">Complex one-dimensional array input</param>
        /// <param name="direction">Forward or backward</param>
        /// <param name="swap">Whether to swap the cartesian ordering of the returned array</param>
        /// <returns>A fast fourier transform</returns>
        private static clsComplex[] HandleFFTW(clsComplex[] data, TransformDirection direction, bool swap)
        {
            int npts = data.Length;

            // FFTW expects complex values as interleaved pairs: the real part at 2i and the
            // imaginary part at 2i+1. That is why the buffer holds twice the point count.
            double[] interleaved = new double[npts * 2];

            //create an array to convert to FFTW's specific sequential format of complex numbers (separate from clsComplex)
            for (int i = 0; i < npts; i++)
            {
                // Real parts go at even offsets and imaginary parts at the following odd offset.
                // The copy-back below relies on this order.
                interleaved[2 * i] = data[i].RealPart;
                interleaved[2 * i + 1] = data[i].ImagPart;
            }

            //reset npts to the number of doubles in the interleaved array
            npts = interleaved.Length;

            //Pull the FFT448 out and run our FT.
            IntPtr dataPtr = FFTWSharp.fftw.malloc(npts * 8);//fftw_complex is 16 bytes in memory.
            // From here on npts counts doubles, not complex points. Every size below is expressed
            // in that unit: bytes = npts*8 and complex points = npts/2.
            System.Runtime.InteropServices.Marshal.Copy(interleaved, 0, dataPtr, npts);

            // The plan is in place (the same pointer is used for input and output). The Estimate
            // flag is used because FFTW planning in that mode does not overwrite the array, and
            // the data has already been copied in.
            IntPtr plan_p;
            // FFTW does not normalise either direction. A forward then backward pair scales the
            // data by the point count, and callers rely on their own delta scaling instead.
            if (direction == TransformDirection.Forward)
            { plan_p = FFTWSharp.fftw.dft_1d(npts / 2, dataPtr, dataPtr, FFTWSharp.fftw_direction.Forward, FFTWSharp.fftw_flags.Estimate); }
            else
            { plan_p = FFTWSharp.fftw.dft_1d(npts / 2, dataPtr, dataPtr, FFTWSharp.fftw_direction.Backward, FFTWSharp.fftw_flags.Estimate); }

            //Perform the transform
            FFTWSharp.fftw.execute(plan_p);

            //Retrieve the results
            double[] result = new double[npts];
            // The result is read back before the buffer is freed. After free the pointer must not
            // be touched.
            System.Runtime.InteropServices.Marshal.Copy(dataPtr, result, 0, npts);

            //Clean up
            FFTWSharp.fftw.destroy_plan(plan_p);
            FFTWSharp.fftw.free(dataPtr);
            // cleanup resets all of FFTW's planner state, so every call plans from scratch.
            FFTWSharp.fftw.cleanup();

            //Convert from FFTW's array-based addressing structure into a 1-D array
            clsComplex[] c = new clsComplex[npts / 2];

            // Index arithmetic is in doubles: npts/2 doubles is half the complex points. Example:
            // 4 complex points give 8 doubles, and the output becomes points 2, 3, 0, 1.
            if (swap)
            {
                // This loop takes the second half of the complex points and places it first.
                for (int i = 0; i < npts / 4; i++)
                {
                    c[i] = new clsComplex(result[npts / 2 + 2 * i], result[npts / 2 + 2 * i + 1]);
                }
                // 2*i - npts/2 maps output index i back to the first half of the interleaved data.
                for (int i = npts / 4; i < npts / 2; i++)
                    c[i] = new clsComplex(result[2 * i - npts / 2], result[2 * i - npts / 2 + 1]);
            }
            else
            {
                // Unswapped output keeps FFTW's native order, with zero frequency at index 0.
                for (int i = 0; i < npts / 2; i++)
                {
                    c[i] = new clsComplex(result[2*i], result[2 * i + 1]);
                }
            }

            return c;
        }

        /// <summary>
        /// Perform a two-dimensional FFT for a double precision 1-dimensional input, and return a two-dimensional double precision output.
        /// </summary>
        /// <param name="data">Real double precision array input</param>
        /// <param name="direction">Forward or backward transform</param>
        /// <param name="swap">Whether to perform data swapping</param>
        /// <returns></returns>
        public static clsComplex[,] FFTW(double[,] data, TransformDirection direction, bool swap)
        {
            // The input is widened to complex with zero imaginary parts before the shared 2D path
            // runs.
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);
            clsComplex[,] data_in = new clsComplex[rows, cols];

            // Input must be Complex!
            for (int i = 0; i < cols; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    data_in[j, i] = new clsComplex(data[j, i], 0.0);
                }
            }

            //Swap input data to match Fourier critical components in center (FFTW convention)
            data_in = Swap(data_in);

            // Unlike the complex overload, this path quadrant-swaps the input in place before
            // transforming.
            return HandleFFTW(data_in, direction, swap);

        }

        /// <summary>
        /// Perform a two-dimensional FFT for a double precision 1-dimensional input, and return a two-dimensional double precision output.
        /// </summary>
        /// <param name="data">Complex double precision array input</param>
        /// <param name="direction">Forward or backward transform</param>
        /// <param name="swap">Whether to perform data swapping</param>
        /// <returns></returns>
        public static clsComplex[,] FFTW(clsComplex[,] data, TransformDirection direction, bool swap)
        {

            return HandleFFTW(data, direction, swap);
        }

        /// <summary>
        /// Shared 2D FFTW path. Data is packed row-major, matching FFTW's C ordering, so rows is
        /// passed as the first dimension.
        /// </summary>
        private static clsComplex[,] HandleFFTW(clsComplex[,] data, TransformDirection direction, bool swap)
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            //create an array to convert to fftw_complex (separate from clsComplex)
            double[] interleaved = new double[2 * rows * cols];
            // k advances two doubles per element: one for the real part and one for the imaginary
            // part.
            int k = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    interleaved[k] = data[i, j].RealPart;
                    interleaved[k + 1] = data[i, j].ImagPart;
                    k = k + 2;
                }
            }

            //Pull the FFT448 out and run our FT.
            int npts = interleaved.Length;
            // The allocation is 8 bytes per double, which is 16 bytes per complex element.
            IntPtr dataPtr = FFTWSharp.fftw.malloc(npts * 8);
            System.Runtime.InteropServices.Marshal.Copy(interleaved, 0, dataPtr, npts);

            // This is an in-place plan with the Estimate flag, so planning leaves the copied data
            // intact.
            IntPtr plan_p;
            if (direction == TransformDirection.Forward)
            { plan_p = FFTWSharp.fftw.dft_2d(rows, cols, dataPtr, dataPtr, FFTWSharp.fftw_direction.Forward, FFTWSharp.fftw_flags.Estimate); }
            else
            { plan_p = FFTWSharp.fftw.dft_2d(rows, cols, dataPtr, dataPtr, FFTWSharp.fftw_direction.Backward, FFTWSharp.fftw_flags.Estimate); }

            //Perform the transform
            FFTWSharp.fftw.execute(plan_p);

            //Retrieve the results
            double[] result = new double[npts];
            // The result is copied out before the native buffer is freed.
            System.Runtime.InteropServices.Marshal.Copy(dataPtr, result, 0, npts);

            //Clean up
            FFTWSharp.fftw.destroy_plan(plan_p);
            FFTWSharp.fftw.free(dataPtr);
            FFTWSharp.fftw.cleanup();

            // Unpacking uses the same row-major order as the packing above.
            clsComplex[,] output = new clsComplex[rows, cols];
            k = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    output[i, j] = new clsComplex(result[k], result[k + 1]);
                    k = k + 2;
                }
            }

            // With swap set, the array is quadrant-swapped in place through Swap.
            if (swap)
            { output = Swap(output); }

            return output;

        }

        /// <summary>
        /// Swap rows and columns of a clsComplex[,] array, WITHOUT doing any 
        /// fourier transform calculation (this was formerly the "swap=yes" that was hooked onto fftw.)
        /// </summary>
        /// <param name="carr">The two-dimensional array of clsComplex to swap</param>
        /// <returns>A swapped array</returns>
        public static clsComplex[,] Swap(clsComplex[,] carr)
        {
            // Works in place and returns the same array instance, so callers that keep the
            // argument see it changed. With odd sizes the middle row or column stays where it is.
            int n1 = carr.GetLength(0);
            int n2 = carr.GetLength(1);

            //temporary array
            clsComplex[,] temp = new clsComplex[n1 / 2, n2 / 2];

            //Always swap in this way first - otherwise the "left check" will see an already "right shifted" array.
            for (int i = 0; i < n2 / 2; i++)
            {
                for (int j = 0; j < n1 / 2; j++)
                {
                    temp[j, i] = carr[j, i];
                    carr[j, i] = carr[n1 / 2 + j, n2 / 2 + i];
                }
            }

            // This completes the diagonal exchange by writing the saved top-left quadrant into the
            // bottom-right.
            for (int i = 0; i < n2 / 2; i++)
            {
                for (int j = 0; j < n1 / 2; j++)
                { carr[n1 / 2 + j, n2 / 2 + i] = temp[j, i]; }
            }

            // The second exchange is bottom-left with top-right.
            for (int i = 0; i < n2 / 2; i++)
            {
                for (int j = 0; j < n1 / 2; j++)
                {
                    temp[j, i] = carr[n1 / 2 + j, i];
                    carr[n1 / 2 + j, i] = carr[j, n2 / 2 + i];
                }
            }


            // This completes the anti-diagonal exchange.
            for (int i = 0; i < n2 / 2; i++)
            {
                for (int j = 0; j < n1 / 2; j++)
                { carr[j, n2 / 2 + i] = temp[j, i]; }
            }

            return carr;
        }

        /// <summary>
        /// Transform a one-dimensional array of reals to the spatial frequency domain.
        /// </summary>
        /// <param name="g">Array of doubles.  Typically intensity in space.</param>
        /// <param name="delta">Effectively binsize for spatial domain.  In Fourier, this is the delta.</param>
        /// <returns>Array of complex doubles in the spatial frequency domain.</returns>
        public static clsComplex[] Transform(double[] g, double delta)
        {
            // Real input is promoted to complex through the single-argument clsComplex
            // constructor.
            int ncols = g.Length;

            //Convert to Complex object
            clsComplex[] g1 = new clsComplex[ncols];
            for (int i = 0; i < ncols; i++)
            { g1[i] = new clsComplex(g[i]); }

            return Transform(g1, delta);
        }

        /// <summary>
        /// Transform a one-dimensional array of complex to the spatial frequency domain.
        /// </summary>
        /// <param name="g">1D Complex double array. Typically Intensity in space.</param>
        /// <param name="delta">Effectively binsize for spatial domain.  In Fourier, this is the delta.</param>
        /// <returns>Complex double array in the spatial frequency domain</returns>
        public static clsComplex[] Transform(clsComplex[] g, double delta)
        {
            // The centred input is shifted so its middle lands at index 0, transformed, and
            // swapped back. Scaling by delta makes the sum approximate a continuous Fourier
            // integral.
            int ncols = g.Length;

            // Figure out the FFT of the input beam
            clsComplex[] g2 = FFTW(fftShift(g), TransformDirection.Forward, true);

            // Example: for delta = 0.01, every output value is one hundredth of the raw FFTW sum.
            for (int i = 0; i <ncols; i++)
            { g2[i] *= delta; }

            return g2;
        }

        /// <summary>
        /// Transform from within the spatial domain to the spatial frequency domain.
        /// 
        /// This involves converting g based on delta to f, and then 
        /// operating on it with FFTW.
        /// </summary>
        /// <param name="g">Array of doubles.  Typically intensity in space.</param>
        /// <param name="delta">Effectively binsize for spatial domain.  In Fourier, this is the delta.</param>
        /// <returns>An array of complex doubles within the spatial frequency domain.</returns>
        public static clsComplex[,] Transform(double[,] g, double delta)
        {
            // nrows is taken from dimension 1 and ncols from dimension 0, and g1 is shaped [ncols,
            // nrows] to match.
            int nrows = g.GetLength(1);
            int ncols = g.GetLength(0);

            //Convert to Complex object
            clsComplex[,] g1 = new clsComplex[ncols, nrows];
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < ncols; j++)
                { g1[j, i] = new clsComplex(g[j, i]); }
            }

            return Transform(g1, delta);
        }

        /// <summary>
        /// Transform from within the spatial domain to the spatial frequency domain.
        /// 
        /// This involves converting g based on delta to f, and then 
        /// operating on it with FFTW.
        /// </summary>
        /// <param name="g">Array of Complex doubles.  Typically intensity in space.</param>
        /// <param name="delta">Effectively binsize for spatial domain.  In Fourier, this is the delta.</param>
        /// <returns>An array of complex doubles within the spatial frequency domain.</returns>
        public static clsComplex[,] Transform(clsComplex[,] g, double delta)
        {
            // A 2D transform integrates over area, so the scale factor is delta squared.
            int nrows = g.GetLength(1);
            int ncols = g.GetLength(0);

            // Figure out the 2D FFT of the input beam
            clsComplex[,] g2 = FFTW(fftShift(g), TransformDirection.Forward, true);

            // Example: for delta = 0.01, the factor is 1e-4.
            double delta2 = delta * delta;
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < ncols; j++)
                { g2[j, i] = g2[j, i] * delta2; }
            }

            return g2;
        }

        /// <summary>
        /// This is a circular shift by n/2 (rounded down). Example: for n = 4 the output is gin[2],
        /// gin[3], gin[0], gin[1]. Applying it twice restores the input only when n is even.
        /// </summary>
        private static clsComplex[] fftShift(clsComplex[] gin)
        {
            //puts critical data into middle of array, nothing more.
            int ncols = gin.Length;

            //Shift to put critical data into middle
            clsComplex[] gout = new clsComplex[ncols];

            //shift to put critical data into the middle of the array
            for (int tj = 0; tj < ncols; tj++)
            {
                // The source index wraps around so it stays inside the array.
                int sj = tj + ncols / 2;
                if (sj >= ncols)
                { sj = sj - ncols; }

                // Each element is copied into a new clsComplex, so the output does not share
                // elements with gin.
                gout[tj] = new clsComplex(gin[sj].RealPart, gin[sj].ImagPart);
            }

            return gout;
        }

        /// <summary>
        /// Both axes are shifted circularly by half their length (rounded down). The output has the
        /// same shape as the input.
        /// </summary>
        private static clsComplex[,] fftShift(clsComplex[,] gin)
        {
            //puts critical data into middle of array, nothing more.
            int nrows = gin.GetLength(1);
            int ncols = gin.GetLength(0);

            //Shift to put critical data into middle
            clsComplex[,] gout = new clsComplex[ncols, nrows];

            //shift to put critical data into the middle of the array
            for (int ti = 0; ti < nrows; ti++)
            {
                // The row shift is computed once per ti and reused for every column.
                int si = ti + nrows / 2;
                if (si >= nrows)
                { si = si - nrows; }

                for (int tj = 0; tj < ncols; tj++)
                {
                    int sj = tj + ncols / 2;
                    if (sj >= ncols)
                    { sj = sj - ncols; }

                    gout[tj, ti] = new clsComplex(gin[sj, si].RealPart, gin[sj, si].ImagPart);
                }
            }

            return gout;
        }

        /// <summary>
        /// Inverse transform the spatial frequency domain to a one-dimensional array in the spatial domain.
        /// </summary>
        /// <param name="G">Array of doubles in spatial frequency domain.</param>
        /// <param name="delta_f">Difference along spatial frequency domain.</param>
        /// <returns>Array of complex doubles. Typically in spatial domain.</returns>
        public static clsComplex[] InverseTransform(double[] G, double delta_f)
        {
            // Real input is promoted to complex before the shared inverse path runs.
            int ncols = G.Length;

            //Convert to Complex object
            clsComplex[] G2 = new clsComplex[ncols];
            for (int i = 0; i < ncols; i++)
            { G2[i] = new clsComplex(G[i]); }

            return InverseTransform(G2, delta_f);
        }

        /// <summary>
        /// Inverse transform the spatial frequency domain to a one-dimensional array in the spatial domain.
        /// </summary>
        /// <param name="G">Complex double array in spatial frequency domain.</param>
        /// <param name="delta_f">Difference along spatial frequency domain.</param>
        /// <returns>Complex double array. Typically in spatial domain.</returns>
        public static clsComplex[] InverseTransform(clsComplex[] G, double delta_f)
        {
            // FFTW's backward transform is not normalised. Multiplying by delta_f turns the sum
            // into an approximate inverse integral.
            int ncols = G.Length;

            // Figure out the inverse FFT of the input
            clsComplex[] g = FFTW(fftShift(G), TransformDirection.Backward, true);

            for (int i = 0; i < ncols; i++)
            { g[i] *= delta_f; }

            return g;
        }

        /// <summary>
        /// Inverse transform the spatial frequency domain to the spatial domain.
        /// </summary>
        /// <param name="G">Array of doubles in spatial frequency domain.</param>
        /// <param name="delta_f">Difference along spatial frequency domain.</param>
        /// <returns>Array of complex doubles. Typically in spatial domain.</returns>
        public static clsComplex[,] InverseTransform(double[,] G, double delta_f)
        {
            // The dimension naming and shape match the forward 2D Transform.
            int nrows = G.GetLength(1);
            int ncols = G.GetLength(0);

            //Convert to Complex object
            clsComplex[,] G2 = new clsComplex[ncols, nrows];
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < ncols; j++)
                { G2[j, i] = new clsComplex(G[j, i]); }
            }

            return InverseTransform(G2, delta_f);
        }

        /// <summary>
        /// Inverse transform the spatial frequency domain to the spatial domain.
        /// </summary>
        /// <param name="G">Array of complex doubles in spatial frequency domain.</param>
        /// <param name="delta_f">Difference along spatial frequency domain.</param>
        /// <returns>Array of complex doubles. Typically in spatial domain.</returns>
        public static clsComplex[,] InverseTransform(clsComplex[,] G, double delta_f)
        {
            // The 2D inverse scale is delta_f squared, to account for the area element in
            // frequency space.
            int nrows = G.GetLength(1);
            int ncols = G.GetLength(0);

            // Figure out the inverse 2D FFT of the input
            clsComplex[,] g = FFTW(fftShift(G), TransformDirection.Backward, true);

            double delta_f2 = delta_f * delta_f;
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < ncols; j++)
                { g[j, i] = g[j, i] * delta_f2; }
            }

            return g;
        }

        /// <summary>
        /// Convolve two one-dimensional arrays together with FFTW.
        /// </summary>
        /// <param name="A">Input array A.  Typically a complex array.</param>
        /// <param name="B">Input array B.  Typically a complex array.</param>
        /// <param name="delta">Difference along spatial domain.</param>
        /// <returns>Convolved complex array.</returns>
        public static double[] Convolve(double[] A, double[] B, double delta)
        {
            // Only the first ncols samples of each input are used, where ncols is the shorter
            // length.
            int ncols = Math.Min(A.Length, B.Length);

            //Convert to Complex object
            clsComplex[] A2 = new clsComplex[ncols];
            clsComplex[] B2 = new clsComplex[ncols];
            for (int i = 0; i < ncols; i++)
            {
                A2[i] = new clsComplex(A[i]);
                B2[i] = new clsComplex(B[i]);
            }

            // Only the modulus of the complex convolution is returned, so phase is lost.
            return clsComplex.Modulus(Convolve(A2, B2, delta));

        }

        /// <summary>
        /// A convolution becomes a product of transforms. The inverse scale 1/(ncols*delta) is the
        /// frequency spacing of an ncols-point grid.
        /// </summary>
        public static clsComplex[] Convolve(clsComplex[] A, clsComplex[] B, double delta)
        {
            // The transforms use each full input, but the product covers only the first ncols
            // bins.
            int ncols = Math.Min(A.Length, B.Length);

            //fourier transform our two data sets
            clsComplex[] F1 = Transform(A, delta);
            clsComplex[] F2 = Transform(B, delta);

            // Convolution goes to product in transform space => combine our data together via multiplication
            clsComplex[] F3 = new clsComplex[ncols];

            // The spectra are multiplied element by element, one frequency bin at a time.
            for (int i = 0; i < ncols; i++)
            { F3[i] = F1[i] * F2[i]; }

            //convert back with left over samplign
            return InverseTransform(F3, 1.0 / (ncols * delta));
        }

        /// <summary>
        /// Convolve the two arrays using fftw
        /// </summary>
        /// <param name="A">Input array 1</param>
        /// <param name="B">Input array 2</param>
        /// <param name="delta">Spacing in squarish form</param>
        /// <returns>A two-dimensional array convolved via fftw</returns>
        public static double[,] Convolve(double[,] A, double[,] B, double delta)
        {
            // Each axis is truncated to the smaller of the two inputs.
            int nrows = Math.Min(A.GetLength(0), B.GetLength(0));
            int ncols = Math.Min(A.GetLength(1), B.GetLength(1));

            //Convert to Complex object
            clsComplex[,] A2 = new clsComplex[nrows, ncols];
            clsComplex[,] B2 = new clsComplex[nrows, ncols];
            for (int i = 0; i < ncols; i++)
            {
                for (int j = 0; j < nrows; j++)
                {
                    A2[j, i] = new clsComplex(A[j, i]);
                    B2[j, i] = new clsComplex(B[j, i]);
                }
            }

            // As in the 1D case, only the magnitude of the complex result is returned.
            return clsComplex.Modulus(Convolve(A2, B2, delta));
        }

        /// <summary>
        /// Convolve the two input arrays together with fftw
        /// </summary>
        /// <param name="A">First input array</param>
        /// <param name="B">Second input array</param>
        /// <param name="delta">Spacing in square form</param>
        /// <returns>A doubly fftw transformed convolution of the two input signals</returns>
        public static clsComplex[,] Convolve(clsComplex[,] A, clsComplex[,] B, double delta)
        {
            // The inverse scale below uses nrows alone, so it equals the frequency spacing on both
            // axes only for square data.
            int nrows = Math.Min(A.GetLength(0), B.GetLength(0));
            int ncols = Math.Min(A.GetLength(1), B.GetLength(1));

            //Transform both inputs
            clsComplex[,] F1 = Transform(A, delta);
            clsComplex[,] F2 = Transform(B, delta);

            // Convolution goes to product in transform space => combine our data together via multiplication
            clsComplex[,] F3 = new clsComplex[nrows, ncols];

            for (int i = 0; i < ncols; i++)
            {
                for (int j = 0; j < nrows; j++)
                { F3[j, i] = F1[j, i] * F2[j, i]; }
            }

            // 1/(nrows*delta) is the frequency spacing, and InverseTransform squares it for the 2D
            // area factor.
            return InverseTransform(F3, 1.0 / (nrows * delta));
        }

        /// <summary>
        /// Propagate a clsEfield object to a desired z value.   In the far field.
        /// </summary>
        /// <param name="Uin">Input electric field</param>
        /// <param name="deltaz">distance vector to the end field</param>
        /// <returns>A propagated electric field down the length of the optical path</returns>
        public static clsEfield FraunhoferPropagator(clsEfield Uin, double deltaz)
        {
            // The field is treated as n x n: only dimension 0 sets the grid size.
            int n = Uin.Field.GetLength(0);

            // The factor 0.001 turns micrometres into millimetres, so Delta and deltaz must also
            // be in millimetres.
            double wavelength = 0.001 * Uin.Wavelength_um;
            double k = (2.0 * Math.PI) / wavelength;
            double[] X = new double[n];
            double[] Y = new double[n];
            // This is the frequency spacing 1/(n*Delta). Example: n = 256 and Delta = 0.01 give
            // 0.390625.
            double delta = 1.0 / (n * Uin.Delta);

            for (int col = 0; col < n; col++)
            {
                // Observation coordinates are the frequency grid scaled by wavelength*deltaz. X
                // rises with the column index while Y falls, so row 0 is the top.
                X[col] = (-n / 2 + col) * wavelength * deltaz * delta;
                Y[col] = ((n / 2) - col) * wavelength * deltaz * delta;
            }

            // The far field is the scaled transform of the aperture field, multiplied by a
            // quadratic phase and 1/(i*wavelength*deltaz).
            clsComplex[,] Uout = Transform(Uin.Field, Uin.Delta);

            for (int u = 0; u < n; u++)
            {
                for (int v = 0; v < n; v++)
                {
                    // The phase is k(x²+y²)/(2z). Here the field index v runs along X and u along
                    // Y.
                    clsComplex num1 = clsComplex.Exp(new clsComplex(0.0, 0.5 * k * (X[v] * X[v] + Y[u] * Y[u]) / deltaz));
                    clsComplex num2 = new clsComplex(0.0, wavelength * deltaz);
                    num1 = num1 / num2;

                    Uout[v, u] = Uout[v, u] * num1;
                }
            }

            // The spacing stored with the result is the frequency spacing delta, not X's step of
            // wavelength*deltaz*delta.
            return new clsEfield(Uout, X, Y, Uin.Wavelength_um, delta);
        }

        /// <summary>
        /// Propagate a clsEfield object a desired distance with an fourier lens operating in the optical path.
        /// </summary>
        /// <param name="Uin">Input field, pre-propagation.</param>
        /// <param name="flens">Focal length of fourier lens we are propagating through.</param>
        /// <param name="dlens">lens-to-field value.  Either distance to the end field or from start field to lens.</param>
        /// <param name="isLeftOfLens">True: propagation field is before the lens.  False: Propagation field is after the lens</param>
        /// <returns>A propagated clsEfield object</returns>
        public static clsEfield FresnelPropagatorThruLens(clsEfield Uin, double flens, double dlens, bool isLeftOfLens)
        {
            // The field is treated as n x n, sized from dimension 0 alone.
            int n = Uin.Field.GetLength(0);

            double wavelength = 0.001 * Uin.Wavelength_um;
            double k = (2.0 * Math.PI) / wavelength;
            double[] X = new double[n];
            double[] Y = new double[n];
            double delta = 1.0 / (n * Uin.Delta);
            // The output coordinate scale uses flens when the field is before the lens and dlens
            // after it.
            double alpha = flens;

            if (!isLeftOfLens)
                alpha = dlens;

            for (int u = 0; u < n; u++)
            {
                // Coordinates are the frequency grid scaled by wavelength*alpha.
                X[u] = (-n / 2 + u) * wavelength * alpha * delta;
                Y[u] = ((n / 2) - u) * wavelength * alpha * delta;
            }

            clsComplex[,] Uout = Transform(Uin.Field, Uin.Delta);

            clsComplex num1 = null;
            clsComplex num2 = null;
            // The common divisor i*wavelength*alpha is built once outside the loops.
            clsComplex num3 = new clsComplex(0.0, wavelength * alpha);

            for (int u = 0; u < n; u++)
            {
                for (int v = 0; v < n; v++)
                {
                    // Before the lens, the phase term scales with (1 - dlens/flens)/flens. It
                    // vanishes when dlens equals flens.
                    if (isLeftOfLens)
                    {
                        num1 = new clsComplex(0.0, 0.5 * k * (1.0 - dlens / flens) * (X[v] * X[v] + Y[u] * Y[u]) / flens);
                        num2 = clsComplex.Exp(num1);
                    }
                    else
                    {
                        // After the lens, the phase uses 1/dlens and the amplitude gains
                        // flens/dlens.
                        num1 = new clsComplex(0.0, 0.5 * k * (X[v] * X[v] + Y[u] * Y[u]) / dlens);
                        num2 = new clsComplex(flens / dlens) * clsComplex.Exp(num1);
                    }

                    num2 = num2 / num3;

                    Uout[v, u] = Uout[v, u] * num2;
                }
            }

            return new clsEfield(Uout, X, Y, Uin.Wavelength_um, delta);
        }


        /// <summary>
        /// Propagate a clsEfield object to a desired z value.   In the near field by means of a one-step fresnel propagation.
        /// This has sampling requirements.
        /// </summary>
        /// <param name="Uin">Input electric field</param>
        /// <param name="deltaz">distance vector to the end field</param>
        /// <returns>A propagated clsEfield in the near field</returns>
        public static clsEfield FresnelPropagatorOneStep(clsEfield Uin, double deltaz)
        {
            //This is a One-step Fresnel Propagator based on equation 3-29 of Goodman (1996)
            int n = Uin.Field.GetLength(0);

            // Lengths are in millimetres, matching the micrometre-to-millimetre conversion of the
            // wavelength.
            double wavelength = 0.001 * Uin.Wavelength_um;
            double k = (2.0 * Math.PI) / wavelength;
            double[] x = new double[n];
            double[] y = new double[n];
            double[] x2 = new double[n];
            double[] y2 = new double[n];
            // The output spacing is wavelength*deltaz*delta_f, which ties the output grid to the
            // distance. The sampling requirement follows from this fixed grid.
            double delta_f = 1.0 / (n * Uin.Delta);

            for (int v = 0; v < n; v++)
            {
                // x and y are source-plane coordinates. x2 and y2 are observation-plane
                // coordinates.
                x[v] = (-n / 2 + v) * Uin.Delta;
                y[v] = ((n / 2) - v) * Uin.Delta;
                x2[v] = (-n / 2 + v) * wavelength * deltaz * delta_f;
                y2[v] = ((n / 2) - v) * wavelength * deltaz * delta_f;
            }

            clsComplex[,] Uprop = new clsComplex[n, n];
            clsComplex[,] Up_kern = new clsComplex[n, n];
            // The amplitude divisor i*wavelength*deltaz is shared by every output sample.
            clsComplex expz = new clsComplex(0, wavelength * deltaz); //avoid recalculation

            for (int m = 0; m < n; m++)
            {
                for (int p = 0; p < n; p++)
                {
                    // This is the output-plane quadratic phase, applied after the transform.
                    clsComplex expk2 = new clsComplex(0, 0.5 * k * (x2[p] * x2[p] + y2[m] * y2[m]) / deltaz);

                    Up_kern[p, m] = clsComplex.Exp(expk2);
                    Up_kern[p, m] = Up_kern[p, m] / expz;

                    // This is the source-plane quadratic phase, applied before the transform.
                    clsComplex expk1 = new clsComplex(0, 0.5 * k * (x[p] * x[p] + y[m] * y[m]) / deltaz);
                    Uprop[p, m] = Uin.Field[p, m] * clsComplex.Exp(expk1);
                }
            }

            // The transform must come between the two chirps. Applying both chirps on one side
            // gives a different result.
            Uprop = Transform(Uprop, Uin.Delta);

            for (int v = 0; v < n; v++)
            {
                for (int u = 0; u < n; u++)
                {
                    Uprop[u, v] = Uprop[u, v] * Up_kern[u, v];
                }
            }

            // The returned field records the frequency spacing delta_f, while x2 and y2 step by
            // wavelength*deltaz*delta_f.
            return new clsEfield(Uprop, x2, y2, Uin.Wavelength_um, delta_f);
        }

        /// <summary>
        /// Propagate a clsEfield object to a desired z value.   In the near field by means of a two-step fresnel propagation.
        /// </summary>
        /// <param name="Uin">Input electric field</param>
        /// <param name="delta2">desired sampling at the end of propagation</param>
        /// <param name="deltaz">Distance to propagate</param>
        /// <returns>A propagated clsEfield in the near field</returns>
        public static clsEfield FresnelPropagatorTwoStep(clsEfield Uin, double delta2, double deltaz)
        {
            //based on Fresnel III,equation 25 from the cited resource of http://www.desy.de/~twguest/Woptics/prop_aptr.htm

            int n = Uin.Field.GetLength(0);

            double wavelength = 0.001 * Uin.Wavelength_um;
            double k = (2.0 * Math.PI) / wavelength;
            double[] x = new double[n];
            double[] y = new double[n];
            double[] x2 = new double[n];
            double[] y2 = new double[n];
            double[] x3 = new double[n];
            double[] y3 = new double[n];
            // MoverJ is the ratio of output to input spacing. The first step's distance is set so
            // the two Fresnel steps land on spacing delta2.
            double MoverJ = delta2 / Uin.Delta;
            // Example: Delta = 0.01 and delta2 = 0.02 give MoverJ = 2, deltaz1 = -deltaz and
            // deltaz2 = 2*deltaz.
            double deltaz1 = deltaz / (1 - MoverJ);

            // A ratio of exactly 1 would divide by zero above, so the distance is split in half
            // instead.
            if (MoverJ == 1.0)
            { deltaz1 = deltaz / (1 + MoverJ); } 

            // The intermediate-plane spacing uses |deltaz1|, so the spacing stays positive when
            // the first step runs backwards.
            double delta_f = wavelength * Math.Abs(deltaz1) / (n * Uin.Delta);
            double deltaz2 = deltaz - deltaz1;

            for (int um = 0; um < n; um++)
            {
                x[um] = (-n / 2 + um) * Uin.Delta;
                y[um] = ((n / 2) - um) * Uin.Delta;
                x2[um] = (-n / 2 + um) * delta_f;
                y2[um] = ((n / 2) - um) * delta_f;
                // The output grid uses delta2 directly, which sets the returned coordinates.
                x3[um] = (-n / 2 + um) * delta2; //both u and v directions are the same here.
                y3[um] = ((n / 2) - um) * delta2;
            }

            clsComplex[,] Up_source = new clsComplex[n, n];
            clsComplex[,] Up_kern = new clsComplex[n, n];
            // The first step's amplitude divisor uses deltaz1.
            clsComplex expz = new clsComplex(0, wavelength * deltaz1); //avoid recalculation

            for (int v = 0; v < n; v++)
            {
                for (int u = 0; u < n; u++)
                {
                    // This is the intermediate-plane chirp, applied after the first transform.
                    clsComplex expk1 = new clsComplex(0, 0.5 * k * (x2[u] * x2[u] + y2[v] * y2[v]) / deltaz1);
                    Up_kern[u, v] = clsComplex.Exp(expk1);
                    Up_kern[u, v] = Up_kern[u, v] / expz;

                    clsComplex expk2 = new clsComplex(0, 0.5 * k * (x[u] * x[u] + y[v] * y[v]) / deltaz1);
                    Up_source[u, v] = Uin.Field[u, v] * clsComplex.Exp(expk2);
                }
            }

            // The first transform uses the source spacing Delta.
            Up_source = Transform(Up_source, Uin.Delta);

            for (int u = 0; u < n; u++)
            {
                for (int v = 0; v < n; v++)
                {
                    Up_source[v, u] = Up_source[v, u] * Up_kern[v, u];
                }
            }

            clsComplex[,] Uprop = new clsComplex[n, n];
            Up_kern = new clsComplex[n, n];
            // The second step's divisor uses deltaz2, so the kernel is rebuilt rather than reused.
            expz = new clsComplex(0, wavelength * deltaz2);

            for (int v = 0; v < n; v++)
            {
                for (int u = 0; u < n; u++)
                {
                    // This is the output-plane chirp for the second step.
                    clsComplex expk2 = new clsComplex(0, 0.5 * k * (x3[u] * x3[u] + y3[v] * y3[v]) / deltaz2);
                    Up_kern[u, v] = clsComplex.Exp(expk2);
                    Up_kern[u, v] = Up_kern[u, v] / expz;

                    // This is the intermediate-plane chirp for the second step, applied to the
                    // first step's result.
                    clsComplex expk1 = new clsComplex(0, 0.5 * k * (x2[u] * x2[u] + y2[v] * y2[v]) / deltaz2);
                    Uprop[u, v] = Up_source[u, v] * clsComplex.Exp(expk1);
                }
            }

            // The second transform samples at the intermediate spacing delta_f, not at Delta.
            Uprop = Transform(Uprop, delta_f);

            for (int u = 0; u < n; u++)
            {
                for (int v = 0; v < n; v++)
                { Uprop[v, u] = Uprop[v, u] * Up_kern[v, u]; }
            }

            return new clsEfield(Uprop, x3, y3, Uin.Wavelength_um, delta2);
        }

        /// <summary>
        /// Propagate a clsEfield object to a desired z value.   In the near field by means of an angular spectrum propagation.
        /// </summary>
        /// <param name="Uin">Input electric field</param>
        /// <param name="delta2">desired sampling at the end of propagation</param>
        /// <param name="deltaz">Distance to propagate</param>
        /// <returns></returns>
        public static clsEfield AngularSpectrumPropagator(clsEfield Uin, double delta2, double deltaz)
        {
            /*
            based on Angular Spectrum III,equation 22 from the cited resource of 
            http://www.optica.machinepark.ntb.bg.ac.rs/Supernova/workshops/OBU/Scalar_Diffraction.pdf
            (slide 22).
            */

            int n = Uin.Field.GetLength(0);

            double wavelength = 0.001 * Uin.Wavelength_um;
            double k = (2.0 * Math.PI) / wavelength;
            // This is the frequency grid spacing of the source, reused as the inverse-transform
            // scale.
            double delta_f = 1.0 / (n * Uin.Delta);

            double[] x = new double[n];
            double[] y = new double[n];
            double[] x2 = new double[n];
            double[] y2 = new double[n];
            double[] x3 = new double[n];
            double[] y3 = new double[n];

            // The magnification ratio m = delta2/Delta controls all three phase terms and the
            // amplitude.
            double delta2d_over_delta1 = delta2 / Uin.Delta;

            for (int i = 0; i < n; i++)
            {
                x[i] = (-n / 2 + i) * Uin.Delta;
                y[i] = ((n / 2) - i) * Uin.Delta;
                x2[i] = (-n / 2 + i) * delta_f;
                y2[i] = ((n / 2) - i) * delta_f;
                x3[i] = (-n / 2 + i) * delta2;  // both u and v directions are the same here.
                y3[i] = ((n / 2) - i) * delta2; // same
            }

            clsComplex[,] exp1 = new clsComplex[n, n];
            clsComplex[,] exp2 = new clsComplex[n, n];
            clsComplex[,] exp3 = new clsComplex[n, n];

            clsComplex[,] g = new clsComplex[n, n];

            for (int row = 0; row < n; row++)
            {
                for (int col = 0; col < n; col++)
                {
                    // The source chirp is proportional to (1 - m) and vanishes when m is 1.
                    clsComplex num1 = new clsComplex(0.0, 0.5 * k * (1.0 - delta2d_over_delta1) * (x[col] * x[col] + y[row] * y[row]) / deltaz);
                    // The transfer function -2π²z(fx²+fy²)/(m k) is applied in frequency space.
                    clsComplex num2 = new clsComplex(0.0, -2.0 * Math.PI * Math.PI * deltaz * (x2[col] * x2[col] + y2[row] * y2[row]) / (delta2d_over_delta1 * k));
                    // The output chirp is proportional to (m - 1)/m and also vanishes when m is 1.
                    clsComplex num3 = new clsComplex(0.0, 0.5 * k * (delta2d_over_delta1 - 1.0) * (x3[col] * x3[col] + y3[row] * y3[row]) / (delta2d_over_delta1 * deltaz));

                    exp1[col, row] = clsComplex.Exp(num1);
                    exp2[col, row] = clsComplex.Exp(num2);
                    exp3[col, row] = clsComplex.Exp(num3);

                    // Apply exp1 up front.
                    g[col, row] = exp1[col, row] * Uin.Field[col, row] / delta2d_over_delta1;
                }
            }

            // Transform.
            g = Transform(g, Uin.Delta);

            // Apply filter.
            for (int row = 0; row < n; row++)
            {
                // The filter is multiplied in only after the forward transform, since it acts on
                // the spectrum.
                for (int col = 0; col < n; col++)
                { g[col, row] = g[col, row] * exp2[col, row]; }
            }

            // Reverse transform
            g = InverseTransform(g, delta_f);

            // Apply last exp.
            for (int col = 0; col < n; col++)
            {
                // The final chirp is applied after the inverse transform, in output coordinates.
                for (int row = 0; row < n; row++)
                { g[row, col] = g[row, col] * exp3[row, col]; }
            }

            // The returned coordinates step by delta2.
            return new clsEfield(g, x3, y3, Uin.Wavelength_um, delta2);
        }
    }
}
