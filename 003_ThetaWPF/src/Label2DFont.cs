namespace ThetaWPF
{
    /// <summary>
    /// Label2DFont: font family of a label
    /// </summary>
    public enum Label2DFont
    {
        Arial,
        TimesNewRoman,
        Symbol
    }
}
