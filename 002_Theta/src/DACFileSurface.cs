namespace Theta
{
    /// <summary>
    /// DACFileSurface: which surface of the lens this DAC file will apply upon
    /// </summary>
    public enum DACFileSurface
    {
        /// <summary>
        /// Explicit values fix each surface's number, so reordering members keeps stored codes.
        /// </summary>
        front = 0,
        back = 1,
        edge = 2,
        undefined = 3,
    }
}
