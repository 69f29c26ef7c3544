namespace ThetaWPF
{
    /// <summary>
    /// ColorTableLabelPosition: side of a colour bar on which its labels are written
    /// </summary>
    public enum ColorTableLabelPosition
    {
        left,
        right,
        top,
        bottom
    }
}
