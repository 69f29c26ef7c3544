/*
 * Names three flip modes: horizontal, vertical and transpose, numbered zero to two.
 */
namespace Theta
{
    public enum FlipType
    {
        Horizontal, Vertical, Transpose
    }
}
