namespace ThetaWPF
{
    /// <summary>
    /// XYPlotType: axes scales of an XY plot
    /// </summary>
    public enum XYPlotType
    {
        Linear,
        LinearLog,
        LogLinear,
        LogLog,
        Polar,
        VectorField
    }
}
