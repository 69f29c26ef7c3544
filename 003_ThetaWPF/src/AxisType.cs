namespace ThetaWPF
{
    /// <summary>
    /// AxisType: x axis or y axis
    /// </summary>
    public enum AxisType
    {
        x,
        y
    }
}
