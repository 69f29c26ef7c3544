/*
 * Names four finish parameters, Finish1 to Finish4, numbered zero to three.
 */
namespace Theta
{
    public enum MiniFileSurfaceParameters { Finish1, Finish2, Finish3, Finish4 }
}
