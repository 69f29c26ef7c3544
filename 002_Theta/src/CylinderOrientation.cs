// the purpose of this enum is to specify in which of the 3 cartesian planes
// the cylindrical column should be oriented
namespace Theta
{
    /// <summary>
    /// Names which cartesian axis a cylindrical column runs along.
    /// </summary>
    public enum CylinderOrientation
    {
        AxisAlongX,
        AxisAlongY,
        AxisAlongZ
    }
}
