using System;

namespace Theta
{
	/// <summary>
	/// Vector having four components: a homogeneous 3D vertex (x, y, z, w), as read from an OBJ
	/// "v" line. w is 1.0 unless the file gives it.
	/// </summary>
	public class clsVector4D
	{
		double x;       // x-component of vector
		double y;       // y-component of vector
		double z;       // z-component of vector
		double w;       // homogeneous weight

		/// <summary>
		/// Initialize a vector with given components
		/// </summary>
		public clsVector4D(double xd, double yd, double zd, double wd)
		{
			x = xd;
			y = yd;
			z = zd;
			w = wd;
		}

		public double X
		{
			get { return this.x; }
		}

		public double Y
		{
			get { return this.y; }
		}

		public double Z
		{
			get { return this.z; }
		}

		public double W
		{
			get { return this.w; }
		}
	}
}
