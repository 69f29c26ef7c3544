namespace ThetaWPF
{
    /// <summary>
    /// SurfacePlotAxesType: axes drawn around a 3D plot
    /// </summary>
    public enum SurfacePlotAxesType
    {
        None,
        XYZAxes,
        BackWalls,
        FullBox
    }
}
