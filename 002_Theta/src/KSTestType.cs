namespace Theta
{
    /// <summary>
    /// KSTestType: type of simulated distribution to use (normal or uniform)
    /// </summary>
    public enum KSTestType
    {
        /// <summary>
        /// prepared Normal Distribution
        /// </summary>
        Normal,

        /// <summary>
        /// prepared Uniform Distribution
        /// </summary>
        Uniform
    }
}
