namespace ThetaWPF
{
    /// <summary>
    /// VectorFieldPlotType: how a vector field is drawn (wpfPlotBox's combo Tag is the enum position)
    /// </summary>
    public enum VectorFieldPlotType
    {
        Orientation,
        Quiver,
        Rainbow
    }
}
