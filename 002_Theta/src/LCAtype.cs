/*
 * Names three LCA variants as enum values numbered zero through two.
 */
namespace Theta
{
    public enum LCAtype { DeHoogHalogen, DeHoogFluorescent, ThibosChromaticEye }
}
