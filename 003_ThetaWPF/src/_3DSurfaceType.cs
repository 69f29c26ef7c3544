namespace ThetaWPF
{
    /// <summary>
    /// _3DSurfaceType: how the data of a 3D plot are drawn
    /// </summary>
    public enum _3DSurfaceType
    {
        Surface,
        Grid,
        ColorGrid,
        Triangle,
        ColorTriangle,
        ScatterPlot,
        freeTriangle
    }
}
