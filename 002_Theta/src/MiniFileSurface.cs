/*
 * Names the front, back and edge surfaces, numbered zero to two.
 */
namespace Theta
{
    public enum MiniFileSurface
    {
        front, back, edge
    };
}
