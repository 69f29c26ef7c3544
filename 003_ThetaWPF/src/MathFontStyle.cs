namespace ThetaWPF
{
    /// <summary>
    /// MathFontStyle: font style of a math container
    /// </summary>
    public enum MathFontStyle
    {
        normal,
        italic,
        oblique
    }
}
