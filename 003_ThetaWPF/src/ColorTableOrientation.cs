namespace ThetaWPF
{
    /// <summary>
    /// ColorTableOrientation: direction in which a colour bar runs
    /// </summary>
    public enum ColorTableOrientation
    {
        horizontal,
        vertical
    }
}
