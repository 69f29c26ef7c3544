namespace ThetaWPF
{
    /// <summary>
    /// MathContainerAlignment: horizontal alignment of a math container
    /// </summary>
    public enum MathContainerAlignment
    {
        left,
        center,
        right
    }
}
