/*
 * Declares public enumerations in the CallaNia namespace for region, operating system, lens order
 * kind, back-surface design, a two-value message box result and lens tint; the file holds no
 * logic.
 */
using System.Resources;
using System.Media;
using System.Windows;

namespace CallaNia
{
    /// <summary>
    /// Values number from zero in declaration order, so NorthAmerica is 0 and Other is 9, and
    /// inserting a member shifts every later value.
    /// </summary>
    public enum Locale
    {
        NorthAmerica,
        WesternEurope,
        EasternEurope,
        Asia,
        Korea,
        MiddleEast,
        SouthPacific,
        SouthAmerica,
        Africa,
        Other

    }
    public enum OSType
    {
        XP,
        Vista,
        Windows7,
        Windows8,
        Other
    }
    public enum LensOrderType
    {
        NewOrder,
        SureFit,
        Warranty,
        SpareLens
    }

    public enum backSurfaceType
    {
        CRT,
        CRTDualAxis,
        CRTSingleAxis,
        RG4
    }

    public enum wpfMessageBoxResult
    {
        OK,
        Cancel
    }

    public enum lensTintType
    {
        Green,
        Blue,
        Yellow,
        Red
    }
}
