namespace ThetaWPF
{
    /// <summary>
    /// plotMarkerType: the five marker shapes of a plotted curve
    /// </summary>
    public enum plotMarkerType
    {
        Square,
        Circle,
        Triangle,
        Diamond,
        InvertedTriangle
    }
}
