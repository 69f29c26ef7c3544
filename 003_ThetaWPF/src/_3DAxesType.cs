namespace ThetaWPF
{
    /// <summary>
    /// _3DAxesType: axes drawn around a 3D plot (combo Tag is the enum position)
    /// </summary>
    public enum _3DAxesType
    {
        None,
        Box,
        Cage,
        BackWalls,
        Bottom,
        RGBOrigin
    }
}
