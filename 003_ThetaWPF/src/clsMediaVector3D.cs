/*
 * Static arithmetic on WPF Vector3D values: cross and dot products, component-wise addition and
 * subtraction, and turning a Point3D into a vector from the origin.
 */
using System.Windows.Media.Media3D;

namespace ThetaWPF
{
	public class clsMediaVector3D
	{
		public clsMediaVector3D(){}

		/// <summary>
		/// Uses the right-hand order: (1,0,0) × (0,1,0) gives (0,0,1), and swapping the arguments
		/// negates the result.
		/// </summary>
		public static Vector3D CrossProduct(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
		}
		public static double DotProduct(Vector3D v1, Vector3D v2)
		{
			return (v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z);
		}
		public static Vector3D VectorSubtraction(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
		}
		public static Vector3D VectorAddition(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}
		public static Vector3D Point2Vector(Point3D p)
		{
			return new Vector3D(p.X, p.Y, p.Z);
		}
	}
}
