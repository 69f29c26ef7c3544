/*
 * Names quadratic curve kinds; values are implicit, from CoincidentLines 0 to ParallelLines 8.
 */
namespace Theta
{
	/// <summary>
	/// QuadraticCurveType class<br/>
	/// </summary>
	public enum QuadraticCurveType : int 
	{
		CoincidentLines, EllipseImaginary, Ellipse, Hyperbola, IntersectingLinesImaginary, IntersectingLines, Parabola, ParallelLinesImaginary, ParallelLines
	}

}
