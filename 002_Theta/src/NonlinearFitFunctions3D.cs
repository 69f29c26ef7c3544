/*
 * Names two 3D fit surfaces: a toric and a conoid with tilt.
 */
namespace Theta
{
    public enum NonlinearFitFunctions3D { Toric, ConoidWithTilt }
}
