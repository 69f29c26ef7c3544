namespace ThetaWPF
{
    /// <summary>
    /// TopoMapType: which corneal map a topography control draws. AxialPower and FloatElevation are
    /// the names CallaNia asks for; they are the same maps as AnteriorAxial and AnteriorElevation.
    /// </summary>
    public enum TopoMapType
    {
        AnteriorAxial,
        AnteriorTangential,
        AnteriorElevation,
        AnteriorElevationMinusBFS,
        AnteriorElevationMinusBFC,
        AnteriorElevationMinusZernike,
        AxialPower = AnteriorAxial,
        FloatElevation = AnteriorElevation
    }
}
