namespace Theta
{
	/// <summary>
	/// opticalSurfaceType class
	/// </summary>
	public enum opticalSurfaceType : int
	{
		/// <summary>
		/// Conic is 0 and the default; EvenAsphere is 6.
		/// </summary>
		Conic, Plane, Sphere, Zernike, Paraxial, Cylinder, EvenAsphere
	}
}
