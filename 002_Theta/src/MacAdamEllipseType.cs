namespace Theta
{
    /// <summary>
    /// MacAdamEllipseType: how to scale the size of the ellipse drawn.  Default in literature is scaled by 10 
    /// </summary>
    public enum MacAdamEllipseType
    {
        /// <summary>
        /// contour = 1x (scale to semimajor axes of 0.11 unit)
        /// </summary>
        ScaledBy1000,
        
        /// <summary>
        /// contour = 10x size originally reported by MacAdam (semimajor axes of 1.1 unit)
        /// </summary>
        ScaledBy10,
        
        /// <summary>
        /// contour = 100x size originally reported by MacAdam (semimajor axes of 11 unit)
        /// </summary>
        Unscaled
    }
}
