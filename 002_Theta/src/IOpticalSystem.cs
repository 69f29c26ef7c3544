using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// What clsGaussianProperties reads from an optical system, so that it describes a
    /// clsOpticalSystem as well as a clsOpticalSystem2.
    /// </summary>
    public interface IOpticalSystem
    {
        List<clsOpticalSurface> Surfaces { get; }
        clsWavelengthGroup Wavelengths { get; }
        clsApertureStop ApertureStop { get; }
        double GetThickness(int firstSurface, int lastSurface);
    }
}
