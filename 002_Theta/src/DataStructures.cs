/*
 * Declares a fixed-size value type for optical surface data with inline double arrays, plus
 * int-backed enums for units, interface kind, white balance mode and t-test kind.
 */
using System.Runtime.InteropServices;

namespace Theta
{
    public unsafe struct strctOpticalSurface
    {
        public opticalSurfaceType surfaceType;
        public surfaceInterfaceType InterfaceType;
        public int numCoefs;
        public int i1;
        public double d1;
        public double d2;
        public double d3;
        public double d4;
        /// <summary>
        /// Fixed buffers store these arrays inside the struct itself, so its size is constant and
        /// element access needs an unsafe context.
        /// </summary>
        public fixed double coordinateSystem[9];
        public fixed double global2local[16];
        public fixed double local2global[16];

        public fixed double coefs[100];
    }

    public enum surfaceUnits : int
    {
        millimeters = 0,
        centimeters = 1,
        meters = 2,
        inches = 3
    }

    public enum surfaceInterfaceType : int
    {
        reflective = 0,
        refractive = 1,
        both = 2
    }


    public enum whiteBalanceType : int
    {
        AutoWhiteBalance = 0,
        ManualWhiteBalance = 1
    }


    /// <summary>
    /// Specifies the type of t-test.
    /// </summary>
    public enum tTestType : int
    {
        /// <summary>
        /// Without explicit values these members take 0, 1 and 2 in declaration order.
        /// </summary>
        UnpairedEqualVariances,
        UnpairedUnequalVariances,
        Paired
    }


}
