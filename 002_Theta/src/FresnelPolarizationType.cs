/*
 * Names the s, p and unpolarized polarization cases as enum values.
 */
namespace Theta
{
    public enum FresnelPolarizationType { sPolarization, pPolarization, unpolarized };
}
