namespace ThetaWPF
{
    /// <summary>
    /// SurfacePlotType: kind of 3D surface plot
    /// </summary>
    public enum SurfacePlotType
    {
        Box,
        Scatter,
        XYZ
    }
}
