/*
 * Scans numeric data (1D, 2D and 3D double arrays, lists, Int16 arrays, a list of equally sized 2D
 * arrays, earlier results, or a 24-bit bitmap) and records the smallest and largest values with
 * the positions where each was first found. Each constructor fills the same four fields, so Min,
 * Max, iMin, iMax and Range read the same way whatever the source. Only the length and meaning of
 * the index array change: one entry per dimension, the list index first for lists of arrays, and X
 * then Y for bitmaps. Strict comparisons keep the earliest position in scan order on ties. The
 * static BoundingBox works separately on point arrays.
 */
namespace Theta
{
    using System;
    /// <summary>
    /// Find maxima and minima of a single or multi-dimensional array
    /// </summary>
    public class clsExtremum
    {
        /// <summary>
        /// Set only by the constructors and read by the properties below.
        /// </summary>
        double min,  max;
        /// <summary>
        /// Index arrays whose length matches the input's dimensionality: 1 for flat data, 2 for 2D
        /// arrays and bitmaps, 3 for 3D arrays and lists of 2D arrays.
        /// </summary>
        int[] imin, imax;

        /// <summary>
        /// Find minimum, maximum & indices of input array
        /// </summary>
        /// <param name="array"></param>
        public clsExtremum(Double[] array)
        {
            // Seeds min and max with the first element, so an empty array throws
            // IndexOutOfRangeException; the loop then starts at 1.
            imin = new Int32[1];
            imax = new Int32[1];
            this.min = array[0];
            imin[0] = 0;
            this.max = array[0];
            imax[0] = 0;
            for (int i = 1; i < array.Length; i++)
            {
                // Strict comparisons keep the first index on ties. Else-if is enough because after
                // seeding no value can be both above max and below min. Example: {3, 1, 5, 1}
                // gives min 1 at index 1 and max 5 at index 2.
                if (array[i] > max)
                {
                    max = array[i];
                    imax[0] = i;
                }
                else if (array[i] < min)
                {
                    min = array[i];
                    imin[0] = i;
                }
            }
        }

        /// <summary>
        /// Find minimum, maximum & indices of input array, omitting bad data
        /// </summary>
        /// <param name="array"></param>
        public clsExtremum(Double[] array, Double BadData)
        {
            int jSize = array.Length;
            imin = new Int32[1];
            imax = new Int32[1];
            // Seeds from the first element not equal to BadData, and setting j to jSize ends the
            // loop at that match. If every element is BadData, nothing is seeded: min, max and
            // both indices stay 0.
            for (int j = 0; j < jSize; j++)
            {
                if (array[j] != BadData)
                {
                    this.min = array[j];
                    imin[0] = j;
                    this.max = array[j];
                    imax[0] = j;
                    j = jSize;
                }
            }

            // Starts just after the seed, because imin[0] still holds the seed index here.
            // Example: {-999, 4, -999, 2, 7} with BadData -999 seeds 4 at index 1, then gives min
            // 2 at 3 and max 7 at 4.
            for (int j = imin[0] + 1; j < array.Length; j++)
            {
                if (array[j] != BadData)
                {
                    if (array[j] > max)
                    {
                        max = array[j];
                        imax[0] = j;
                    }
                    else if (array[j] < min)
                    {
                        min = array[j];
                        imin[0] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Find minimum, maximum & indices of input array
        /// </summary>
        /// <param name="array"></param>
        public clsExtremum(System.Collections.Generic.List<Double> array)
        {
            // Same scan as the array version; an empty list throws ArgumentOutOfRangeException at
            // array[0].
            imin = new Int32[1];
            imax = new Int32[1];
            this.min = array[0];
            imin[0] = 0;
            this.max = array[0];
            imax[0] = 0;
            for (int i = 1; i < array.Count; i++)
            {
                if (array[i] > max)
                {
                    max = array[i];
                    imax[0] = i;
                }
                else if (array[i] < min)
                {
                    min = array[i];
                    imin[0] = i;
                }
            }
        }

        /// <summary>
        /// Find minimum, maximum & indices of 2D input array
        /// </summary>
        /// <param name="array"></param>
        public clsExtremum(Double[,] array)
        {
            int iSize = array.GetLength(0);
            int jSize = array.GetLength(1);
            // Indices are [i, j] as used in array[i, j].
            imin = new Int32[] { 0, 0 };
            imax = new Int32[] { 0, 0 };
            min = array[0, 0];
            max = min;
            // Columns form the outer loop, so ties keep the smallest j, then the smallest i.
            // Element [0, 0] is compared with itself first, which changes nothing.
            for (int j = 0; j < jSize; j++)
            {
                for (int i = 0; i < iSize; i++)
                {
                    if (array[i, j] > max)
                    {
                        max = array[i, j];
                        imax[0] = i;
                        imax[1] = j;
                    }
                    else if (array[i, j] < min)
                    {
                        min = array[i, j];
                        imin[0] = i;
                        imin[1] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Find minimum, maximum & indices of 2D input array, omitting bad data
        /// </summary>
        /// <param name="array"></param>
        /// <param name="badData"></param>
        public clsExtremum(Double[,] array, Double badData)
        {
            int iSize = array.GetLength(0);
            int jSize = array.GetLength(1);
            imin = new Int32[2];
            imax = new Int32[2];
            // Seeds from the first non-bad element in the same column-major order, and setting
            // both i and j to their sizes leaves both loops. If all elements are bad, min, max and
            // the indices stay 0.
            for (int j = 0; j < jSize; j++)
            {
                for (int i = 0; i < iSize; i++)
                {
                    if (array[i, j] != badData)
                    {
                        this.min = array[i, j];
                        imin[0] = i;
                        imin[1] = j;
                        this.max = array[i, j];
                        imax[0] = i;
                        imax[1] = j;
                        i = iSize;
                        j = jSize;
                    }
                }
            }

            // Rescans from [0, 0]. The seed equals itself, so it does not move, and bad values are
            // excluded on both branches.
            for (int j = 0; j < jSize; j++)
            {
                for (int i = 0; i < iSize; i++)
                {
                    if (array[i, j] > max && array[i, j] != badData)
                    {
                        max = array[i, j];
                        imax[0] = i;
                        imax[1] = j;
                    }
                    else if (array[i, j] < min && array[i, j] != badData)
                    {
                        min = array[i, j];
                        imin[0] = i;
                        imin[1] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Find minimum, maximum & indices of a list of 2D input arrays
        /// </summary>
        /// <param name="arrayList"></param>
        public clsExtremum(System.Collections.Generic.List<Double[,]> arrayList)
        {
            // An empty list leaves imin and imax null and min and max at 0.
            if (arrayList.Count > 0)
            {
                Double[,] arrayMember = arrayList[0];
                // Every member is read with the first member's dimensions. Larger members are
                // scanned only over that size, and smaller ones throw IndexOutOfRangeException.
                int iSize = arrayMember.GetLength(0);
                int jSize = arrayMember.GetLength(1);
                imin = new Int32[3];
                imax = new Int32[3];
                min = arrayMember[0, 0];
                max = arrayMember[0, 0];
                for (int k = 0; k < 3; k++)
                {
                    imin[k] = 0;
                    imax[k] = 0;
                }

                // Indices are stored as [list index l, i, j].
                for (int l = 0; l < arrayList.Count; l++)
                {
                    arrayMember = arrayList[l];
                    for (int j = 0; j < jSize; j++)
                    {
                        for (int i = 0; i < iSize; i++)
                        {
                            if (arrayMember[i, j] > max)
                            {
                                max = arrayMember[i, j];
                                imax[0] = l;
                                imax[1] = i;
                                imax[2] = j;
                            }
                            else if (arrayMember[i, j] < min)
                            {
                                min = arrayMember[i, j];
                                imin[0] = l;
                                imin[1] = i;
                                imin[2] = j;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combines earlier results: Min and Max are the extremes of the members' Min and Max. The
        /// single index is the position in extremes of the member that supplied the value, not a
        /// position within that member's data.
        /// </summary>
        public clsExtremum(clsExtremum[] extremes)
        {
            imin = new Int32[1];
            imax = new Int32[1];
            int kSize = extremes.Length;
            min = extremes[0].min;
            imin[0] = 0;
            max = extremes[0].max;
            imax[0] = 0;
            // Two independent ifs are used because min and max come from different fields of each
            // member, and strict comparisons keep the earlier member on ties. Example: members
            // with (min, max) of (2, 9), (1, 6) and (1, 12) give Min 1 at 1 and Max 12 at 2.
            for (int k = 1; k < kSize; k++)
            {
                if (extremes[k].min < min)
                {
                    min = extremes[k].min;
                    imin[0] = k;
                }
                if (extremes[k].max > max)
                {
                    max = extremes[k].max;
                    imax[0] = k;
                }
            }

        }
        /// <summary>
        /// Find minimum, maximum & indices of 3D input array
        /// </summary>
        /// <param name="array"></param>
        public clsExtremum(Double[, ,] array)
        {
            // Indices are [i, j, k]. k is the outermost loop, so ties keep the smallest k, then j,
            // then i.
            int iSize = array.GetLength(0);
            int jSize = array.GetLength(1);
            int kSize = array.GetLength(2);
            imin = new Int32[] { 0, 0, 0 };
            imax = new Int32[] { 0, 0, 0 };
            min = array[0, 0, 0];
            max = min;
            for (int k = 0; k < kSize; k++)
            {
                for (int j = 0; j < jSize; j++)
                {
                    for (int i = 0; i < iSize; i++)
                    {
                        if (array[i, j, k] > max)
                        {
                            max = array[i, j, k];
                            imax[0] = i;
                            imax[1] = j;
                            imax[2] = k;
                        }
                        else if (array[i, j, k] < min)
                        {
                            min = array[i, j, k];
                            imin[0] = i;
                            imin[1] = j;
                            imin[2] = k;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scan as the double array; each Int16 widens to double when stored.
        /// </summary>
        public clsExtremum(Int16[] array)
        {
            imin = new Int32[1];
            imax = new Int32[1];
            this.min = array[0];
            imin[0] = 0;
            this.max = array[0];
            imax[0] = 0;
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] > max)
                {
                    max = array[i];
                    imax[0] = i;
                }
                else if (array[i] < min)
                {
                    min = array[i];
                    imin[0] = i;
                }
            }
        }

/// <summary>
/// Uses LockBits() to find the global maximum and minimum channel values and their locations
/// </summary>
/// <param name="bmp"></param>
        public unsafe clsExtremum(System.Drawing.Bitmap bmp)
        {
            // Indices here are [X, Y], column first, the opposite order to the 2D array
            // constructors.
            imin = new System.Int32[2] ;
            imax = new System.Int32[2] ;

            // These starting values are overwritten at the end from the byte trackers.
            max = 255.0;
            min = 0.0;
            // The trackers start at opposite ends of the byte range, so the first channel below
            // 255 or above 0 replaces them.
            System.Byte minGValue = 255;
            System.Byte maxGValue = 0;

            // The lock asks for 24bpp RGB, so each pixel is three bytes stored blue, green, red.
            // Each row starts at Scan0 plus Y times Stride because Stride can include padding past
            // Width times 3.
            System.Drawing.Imaging.BitmapData bmp_data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            int bytesperPixel = 3;

            for (int Y = 0; Y < bmp.Height; Y++)
            {
                byte* row = (byte*)bmp_data.Scan0 + (Y * bmp_data.Stride);
                for (int X = 0; X < bmp.Width; X++)
                {
                    System.Byte R = row[X * bytesperPixel + 2];
                    System.Byte G = row[X * bytesperPixel + 1];
                    System.Byte B = row[X * bytesperPixel + 0];

                    // A pixel qualifies if any channel is below the current minimum, and the
                    // tracker then takes that pixel's smallest channel. Example: tracker 12 and
                    // pixel (R 40, G 9, B 30) set it to 9 at this X, Y.
                    if( R < minGValue || G < minGValue || B < minGValue)
                    {
                        minGValue = System.Math.Min(System.Math.Min(R, G), B);
                        imin[0] = X;
                        imin[1] = Y;
                    }
                    // Mirrors the minimum test: any channel above the tracker makes the pixel's
                    // largest channel the new maximum.
                    if( R > maxGValue || G > maxGValue || B > maxGValue )
                    {
                        maxGValue = System.Math.Max(System.Math.Max(R, G), B);
                        imax[0] = X;
                        imax[1] = Y;
                    }
                }
            }

            // Releases the locked bits before the byte results are widened to double.
            bmp.UnlockBits(bmp_data);
            min = minGValue;
            max = maxGValue;
        }

/// <summary>
/// The minumum value in the input array
/// </summary>
        public Double Min
        {
            get { return min; }
        }

/// <summary>
/// The index (or indices) of the minumum
/// </summary>
        public Int32[] iMin
        {
            // Returns the internal array, so a caller that writes to it changes this object's
            // result.
            get { return imin; }
        }

/// <summary>
/// The maximum value in the input array
/// </summary>
        public Double Max
        {
            get { return max; }
        }

/// <summary>
/// The index if the maximum
/// </summary>
        public Int32[] iMax
        {
            get { return imax; }
        }

/// <summary>
/// Range (max - min)
/// </summary>
        public Double Range
        {
            // Example: min -2 and max 5 give 7.
            get { return (max - min); }
        }

/// <summary>
/// Find bounding box from a PointCollection
/// </summary>
/// <param name="points"></param>
/// <returns></returns>
        public static clsPoint2D[] BoundingBox(clsPoint2D[] points)
        {
            // The first point seeds all four bounds, so an empty array throws; after seeding,
            // else-if is enough on each axis.
            Int32 count = points.Length;
            Double XMin = points[0].X;
            Double XMax = points[0].X;
            Double YMin = points[0].Y;
            Double YMax = points[0].Y;
            Double value;
            for (int i = 1; i < count; i++)
            {
                value = points[i].X;
                if (value < XMin)
                {
                    XMin = value;
                }
                else if (points[i].X > XMax)
                {
                    XMax = value;
                }
                value = points[i].Y;
                if (value < YMin)
                {
                    YMin = value;
                }
                else if (value > YMax)
                {
                    YMax = value;
                }
            }
            // Returns two corners, [0] with the lower X and Y and [1] with the upper X and Y,
            // which need not be input points. Example: (1, 5), (4, 2) and (3, 8) give (1, 2) and
            // (4, 8).
            clsPoint2D[] extremes = new clsPoint2D[2];
            extremes[0] = new clsPoint2D(XMin, YMin);
            extremes[1] = new clsPoint2D(XMax, YMax);
            return extremes;
        }

    }
}
