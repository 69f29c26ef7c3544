namespace ThetaWPF
{
    /// <summary>
    /// AxesType: which quadrants the axes of a plot show
    /// </summary>
    public enum AxesType
    {
        OneQuadrant,
        TwoQuadrantHorizontal,
        TwoQuadrantVertical,
        FourQuandrant
    }
}
