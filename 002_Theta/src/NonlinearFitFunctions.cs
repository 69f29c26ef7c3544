namespace Theta
{
    /// <summary>
    /// NonlinearFitFunctions: enumeration representing types of surfaces that could be fit to the data in a PSF
    /// </summary>
    public enum NonlinearFitFunctions { 
        
        /// <summary>
        /// Gaussian
        /// </summary>
        Gaussian, 
        
        /// <summary>
        /// Gaussian with a DC offset
        /// </summary>
        GaussianWithDCOffset, 
        
        /// <summary>
        /// weighted sum of two Gaussian distributions
        /// </summary>
        TwoGaussians 
    }
}
