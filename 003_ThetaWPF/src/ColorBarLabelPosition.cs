namespace ThetaWPF
{
    /// <summary>
    /// ColorBarLabelPosition: side of a colour bar on which its labels are written
    /// </summary>
    public enum ColorBarLabelPosition
    {
        left,
        right,
        top,
        bottom
    }
}
