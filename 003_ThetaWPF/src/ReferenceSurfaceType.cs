namespace ThetaWPF
{
    /// <summary>
    /// ReferenceSurfaceType: the surface an elevation map is taken relative to
    /// </summary>
    public enum ReferenceSurfaceType
    {
        none,
        sphere,
        conoid,
        Zernike
    }
}
