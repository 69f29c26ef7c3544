namespace ThetaWPF
{
    /// <summary>
    /// ColorTableLocation: side of a map on which its colour bar is placed
    /// </summary>
    public enum ColorTableLocation
    {
        left,
        right
    }
}
