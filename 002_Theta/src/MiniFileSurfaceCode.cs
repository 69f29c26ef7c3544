/*
 * Surface codes are numbered Convex 0, Concave 1 and Edge 2, while EOF is fixed at 15, so 3 to 14
 * have no name.
 */
namespace Theta
{
    public enum MiniFileSurfaceCode { 
        
        Convex,
        
        Concave,
        
        Edge,
        
        EOF=15
    }
}
