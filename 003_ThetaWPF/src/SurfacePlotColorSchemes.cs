namespace ThetaWPF
{
    /// <summary>
    /// SurfacePlotColorSchemes: background, axes and label colours of a 3D plot
    /// </summary>
    public enum SurfacePlotColorSchemes
    {
        WhiteBackgroundBlackAxesBlackLabels,
        WhiteBackgroundRGBAxesBlackLabels,
        BlackBackgroundWhiteAxesWhiteLabels,
        BlackBackgroundRGBAxesWhiteLabels
    }
}
