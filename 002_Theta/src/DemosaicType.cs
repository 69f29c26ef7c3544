namespace Theta
{
    /// <summary>
    /// DemosaicType: different types of Demosaicing Algorithms
    /// </summary>
    public enum DemosaicType
    {
        /// <summary>
        /// Algorithms for turning a mosaic raw image into full colour.
        /// </summary>
        SimpleDownSample,
        LinearInterpolation,
    }
}
