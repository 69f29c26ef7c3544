/*
 * Names five diffractive lens designs as enum values numbered zero to four.
 */
namespace Theta
{
    public enum DiffractiveLensTypes { BifocalEqualEnergy, MeniconFig8, MeniconFig10, CohenFig16, MultiArea }
}
