namespace Theta
{
    /// <summary>
    /// types of zones that can be specified for a lathe tool path
    /// </summary>
    public enum MiniFileZoneType { spherical, line, verticalLine }
}
