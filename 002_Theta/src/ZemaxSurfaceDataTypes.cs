/*
 * Gives surface data fields explicit integer codes.
 */
namespace Theta
{
	/// <summary>
	/// ZemaxSurfaceDataTypes class<br/>
	/// </summary>
	public enum ZemaxSurfaceDataTypes : int
	{
		/// <summary>
		/// Radius is -1, clear of every other code.
		/// </summary>
		SurfaceTypeName = 0, Comment = 1, Radius = -1, Curvature = 2, Thickness = 3, Glass = 4, SemiDiameter = 5, Conic = 6, UDSDLLName = 9
	}

}
