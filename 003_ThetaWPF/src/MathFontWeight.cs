namespace ThetaWPF
{
    /// <summary>
    /// MathFontWeight: font weight of a math container
    /// </summary>
    public enum MathFontWeight
    {
        normal,
        semibold,
        bold
    }
}
