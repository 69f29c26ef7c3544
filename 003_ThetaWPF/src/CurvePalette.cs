namespace ThetaWPF
{
    /// <summary>
    /// CurvePalette: the set of colours given to successive curves
    /// </summary>
    public enum CurvePalette
    {
        Original,
        Mathematica1
    }
}
