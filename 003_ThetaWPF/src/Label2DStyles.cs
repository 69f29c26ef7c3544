namespace ThetaWPF
{
    /// <summary>
    /// Label2DStyles: font style and weight of a label
    /// </summary>
    public enum Label2DStyles
    {
        Normal,
        NormalBold,
        Italic,
        ItalicBold
    }
}
