namespace ThetaWPF
{
    /// <summary>
    /// SurfacePlotViews: direction from which a 3D plot is seen
    /// </summary>
    public enum SurfacePlotViews
    {
        plusX,
        minusX,
        plusY,
        minusY,
        plusZ,
        minusZ,
        perspective1
    }
}
