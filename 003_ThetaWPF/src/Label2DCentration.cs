namespace ThetaWPF
{
    /// <summary>
    /// Label2DCentration: which point of a label sits at its position
    /// </summary>
    public enum Label2DCentration
    {
        Centered,
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        TopCenter,
        BottomCenter,
        CenterLeft,
        CenterRight
    }
}
