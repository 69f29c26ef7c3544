namespace ThetaWPF
{
    /// <summary>
    /// ColorBarOrientation: direction in which a colour bar runs
    /// </summary>
    public enum ColorBarOrientation
    {
        horizontal,
        vertical
    }
}
