namespace Theta
{
    /// <summary>
    /// HDRToneMapType: types of tone-mapping for HDR images
    /// </summary>
    public enum HDRToneMapType
    {
        /// <summary>
        /// logarithmic (as in ln or log10)
        /// </summary>
        Log
    }
}
