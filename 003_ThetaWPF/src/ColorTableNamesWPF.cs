namespace ThetaWPF
{
    /// <summary>
    /// ColorTableNamesWPF: colour tables built from WPF colours
    /// </summary>
    public enum ColorTableNamesWPF
    {
        Spectrum
    }
}
