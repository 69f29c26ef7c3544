/*
 * Builds triangle meshes of optical prisms and writes them out as WaveFront OBJ text. The
 * constructor picks one loader from the PrismType value, and that loader appends corner points,
 * face normals and triangles to three shared lists. The lists start empty, so each loader's face
 * indices refer only to what that loader added. The Schmidt loader takes its corners from
 * FindVertices, which intersects half-spaces given as normals with plane offsets and returns the
 * corners in a fixed order. ExportObjFile then writes the lists out, turning the 0-based indices
 * into the 1-based form OBJ uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using System.IO;

using DotNetMatrix;

namespace Theta
{
	/// <summary>
	/// Holds one prism as three index-linked lists. The properties return the field references
	/// themselves, so edits made through them are exactly what ExportObjFile writes.
	/// </summary>
	public class clsPrism
	{
		/// <summary>
		/// Corner points, referred to by position from the faces, so reordering this list breaks
		/// every face that names a moved entry.
		/// </summary>
		List<clsVector3D> vertices;
		/// <summary>
		/// One normal per flat side, named by the fourth entry of a face array rather than per
		/// vertex; both triangles of a rectangular side share one entry.
		/// </summary>
		List<clsVector3D> normals;
		/// <summary>
		/// Triangles as {v0, v1, v2, n}, all 0-based. Vertex order follows the right-hand rule with
		/// the stored normal: for the right prism's face {0, 2, 1}, (v1 − v0) × (v2 − v0) = (0,1,1)
		/// × (0,1,0) = (−1, 0, 0), which is its normal 0.
		/// </summary>
		List<int[]> faces;

		public clsPrism(PrismType type)
		{
			vertices = new List<clsVector3D>();
			normals = new List<clsVector3D>();
			faces = new List<int[]>();
			FindVertices();

			// A PrismType value with no case here leaves all three lists empty, and an export then
			// writes only the header lines.
			switch (type)
			{
				case PrismType.amici1:
					LoadAmici1Prism();
					break;

				case PrismType.amici2:
					LoadAmici2Prism();
					break;

				case PrismType.dove:
					LoadDovePrism();
					break;

				case PrismType.equilateral:
					LoadEquilateralPrism();
					break;

				case PrismType.halfpentaprism:
					LoadHalfPentaPrism();
					break;

				case PrismType.littrow:

					LoadLittrowPrism();
					break;
				case PrismType.pentaprism:
					LoadPentaPrism();
					break;
				case PrismType.rhomboid:
					LoadRhomboidPrism();
					break;

				case PrismType.right:

					LoadRightPrism();
					break;
				case PrismType.schmidt:

					LoadSchmidtPrism();
					break;
				case PrismType.taylor:

					LoadTaylorPrism();
					break;
			}
		}
		/// <summary>
		/// Assigning a new list replaces the field outright. Stored faces are not remapped, so a
		/// replacement vertex or normal list must keep every index the faces use.
		/// </summary>
		public List<clsVector3D> Vertices
		{
			set { vertices = value; }
			get { return vertices; }
		}

		public List<clsVector3D> Normals
		{
			set { normals = value; }
			get { return normals; }
		}

		public List<int[]> Faces
		{
			set { faces = value; }
			get { return faces; }
		}

		/// <summary>
		/// Roof-shaped solid of height a = 0.5 along y: the cut edges sit at 1 − a/√2 ≈ 0.646 on
		/// the x and z axes, and the ridge runs from (1, 0.25, 0) to (0, 0.25, 1), at half the
		/// height.
		/// </summary>
		void LoadAmici1Prism()
		{
			double a = 0.5;

			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(1 - a / Math.Sqrt(2), 0, 0));
			vertices.Add(new clsVector3D(0, 0, 1 - a / Math.Sqrt(2)));
			vertices.Add(new clsVector3D(1, .5 * a, 0));
			vertices.Add(new clsVector3D(0, .5 * a, 1));
			vertices.Add(new clsVector3D(0, a, 0));
			vertices.Add(new clsVector3D(1 - a / Math.Sqrt(2), a, 0));
			vertices.Add(new clsVector3D(0, a, 1 - a / Math.Sqrt(2)));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(0, 0, -1));
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));
			// vect1 is the edge from vertex 1 to vertex 3, and vect2 = 0.75·(−1, 0, 1) is parallel
			// to the ridge from vertex 3 to vertex 4. Their cross product (0.1875, −0.265, 0.1875)
			// has direction ≈ (0.5, −0.707, 0.5) and is perpendicular to the lower roof half {1,
			// 3, 4}.
			clsVector3D vect1 = new clsVector3D(a / Math.Sqrt(2), 0.5 * a, 0);
			clsVector3D vect2 = new clsVector3D(0.5 * a - 1, 0, 1 - 0.5 * a);
			clsVector3D result = clsVector3D.Cross(vect1, vect2);
			normals.Add(clsVector3D.UnitVector(result));
			// vect1 now runs from vertex 6 to vertex 3, which flips the y sign. The raw cross
			// product then points into the solid, so it is negated to give direction (0.5, 0.707,
			// 0.5) for the upper roof half.
			vect1 = new clsVector3D(a / Math.Sqrt(2), -0.5 * a, 0);
			result = clsVector3D.Cross(vect1, vect2);
			result = clsVector3D.ScalarMultiply(-1, result);
			normals.Add(clsVector3D.UnitVector(result));

			int[] vF;

			// These three triangles cover the five-cornered side at x = 0 (vertices 0, 2, 4, 5,
			// 7), all with normal 0.
			vF = new int[4] { 0, 2, 5, 0 };
			faces.Add(vF);

			vF = new int[4] { 2, 7, 5, 0 };
			faces.Add(vF);

			vF = new int[4] { 2, 4, 7, 0 };
			faces.Add(vF);

			// The z = 0 side mirrors the x = 0 side through the plane x = z and uses normal 1.
			vF = new int[4] { 1, 0, 5, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 5, 6, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 6, 3, 1 };
			faces.Add(vF);

			vF = new int[4] { 5, 7, 6, 2 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 2, 3 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 2, 4 };
			faces.Add(vF);

			vF = new int[4] { 1, 3, 4, 4 };
			faces.Add(vF);

			vF = new int[4] { 3, 7, 4, 5 };
			faces.Add(vF);

			vF = new int[4] { 3, 6, 7, 5 };
			faces.Add(vF);

		}

		/// <summary>
		/// Same solid as the Amici1 loader, with the same a, trimmed by b = 0.207. The vertical
		/// edge at the origin is cut by the plane x + z = b, and the two tips are cut by the planes
		/// x = 1 − b and z = 1 − b.
		/// </summary>
		void LoadAmici2Prism()
		{
			double a = 0.5;
			double b = 0.207;

			vertices.Add(new clsVector3D(b, 0, 0));
			vertices.Add(new clsVector3D(1 - a / Math.Sqrt(2), 0, 0));
			vertices.Add(new clsVector3D(0, 0, 1 - a / Math.Sqrt(2)));
			vertices.Add(new clsVector3D(0, 0, b));
			// y = 0.5(a − √2·b) ≈ 0.104 keeps vertex 4 on the lower roof plane through vertex 1,
			// and vertex 5 at ≈ 0.396 mirrors it about the ridge height 0.25; vertex 6 stays on
			// the ridge, since x + z = 1.
			vertices.Add(new clsVector3D(1 - b, .5 * (a - Math.Sqrt(2) * b), 0));
			vertices.Add(new clsVector3D(1 - b, a - .5 * (a - Math.Sqrt(2) * b), 0));
			vertices.Add(new clsVector3D(1 - b, .5 * a, b));
			vertices.Add(new clsVector3D(0, .5 * (a - Math.Sqrt(2) * b), 1 - b));
			vertices.Add(new clsVector3D(0, a - .5 * (a - Math.Sqrt(2) * b), 1 - b));
			vertices.Add(new clsVector3D(b, .5 * a, 1 - b));
			vertices.Add(new clsVector3D(b, a, 0));
			vertices.Add(new clsVector3D(1 - a / Math.Sqrt(2), a, 0));
			vertices.Add(new clsVector3D(0, a, 1 - a / Math.Sqrt(2)));
			vertices.Add(new clsVector3D(0, a, b));

			normals.Add(new clsVector3D(-1, 0, 0));
			// Normal 1 belongs to the cut at x + z = b, whose corners are vertices 0, 3, 13 and
			// 10.
			normals.Add(clsVector3D.UnitVector(new clsVector3D(-1, 0, -1)));
			normals.Add(new clsVector3D(0, 0, -1));
			normals.Add(new clsVector3D(1, 0, 0));
			normals.Add(new clsVector3D(0, 0, 1));
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));

			// Normals 7 and 8 repeat the Amici1 construction exactly, so the trimmed roof faces
			// stay in the same two planes as the untrimmed ones.
			clsVector3D vect1 = new clsVector3D(a / Math.Sqrt(2), 0.5 * a, 0);
			clsVector3D vect2 = new clsVector3D(0.5 * a - 1, 0, 1 - 0.5 * a);
			clsVector3D result = clsVector3D.Cross(vect1, vect2);
			normals.Add(clsVector3D.UnitVector(result));
			vect1 = new clsVector3D(a / Math.Sqrt(2), -0.5 * a, 0);
			result = clsVector3D.Cross(vect1, vect2);
			result = clsVector3D.ScalarMultiply(-1, result);
			normals.Add(clsVector3D.UnitVector(result));

			int[] vF;

			vF = new int[4] { 3, 2, 7, 0 };
			faces.Add(vF);

			vF = new int[4] { 3, 7, 8, 0 };
			faces.Add(vF);

			vF = new int[4] { 3, 8, 12, 0 };
			faces.Add(vF);

			vF = new int[4] { 3, 12, 13, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 13, 1 };
			faces.Add(vF);

			vF = new int[4] { 0, 13, 10, 1 };
			faces.Add(vF);

			vF = new int[4] { 10, 1, 0, 2 };
			faces.Add(vF);

			vF = new int[4] { 10, 4, 1, 2 };
			faces.Add(vF);

			vF = new int[4] { 10, 5, 4, 2 };
			faces.Add(vF);

			vF = new int[4] { 10, 11, 5, 2 };
			faces.Add(vF);

			vF = new int[4] { 4, 5, 6, 3 };
			faces.Add(vF);

			vF = new int[4] { 7, 9, 8, 4 };
			faces.Add(vF);

			vF = new int[4] { 10, 13, 12, 5 };
			faces.Add(vF);

			vF = new int[4] { 10, 12, 11, 5 };
			faces.Add(vF);

			vF = new int[4] { 0, 2, 3, 6 };
			faces.Add(vF);
			vF = new int[4] { 0, 1, 2, 6 };
			faces.Add(vF);

			vF = new int[4] { 2, 9, 7, 7 };
			faces.Add(vF);
			vF = new int[4] { 2, 6, 9, 7 };
			faces.Add(vF);
			vF = new int[4] { 2, 4, 6, 7 };
			faces.Add(vF);
			vF = new int[4] { 2, 1, 4, 7 };
			faces.Add(vF);

			vF = new int[4] { 9, 12, 8, 8 };
			faces.Add(vF);
			vF = new int[4] { 9, 11, 12, 8 };
			faces.Add(vF);
			vF = new int[4] { 9, 5, 11, 8 };
			faces.Add(vF);
			vF = new int[4] { 9, 6, 5, 8 };
			faces.Add(vF);

		}

		/// <summary>
		/// Triangular section with sides of length 1 in the x-z plane, top corner at (cos 60°, sin
		/// 60°) ≈ (0.5, 0.866), extruded from y = 0 to y = 1.
		/// </summary>
		void LoadEquilateralPrism()
		{
			double alpha = Math.PI / 3;

			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(Math.Cos(alpha), 0, Math.Sin(alpha)));
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(1, 1, 0));
			vertices.Add(new clsVector3D(Math.Cos(alpha), 1, Math.Sin(alpha)));

			clsVector3D vect1 = new clsVector3D(0, 1, 0);
			clsVector3D vect2 = new clsVector3D(Math.Cos(alpha), 0, Math.Sin(alpha));
			// (0.5, 0, 0.866) × (0, 1, 0) = (−0.866, 0, 0.5). This argument order makes the side
			// through the origin face outward, and the result already has unit length.
			clsVector3D result = clsVector3D.Cross(vect2, vect1);
			normals.Add(clsVector3D.UnitVector(result));
			normals.Add(clsVector3D.UnitVector(new clsVector3D(0, 0, -1)));
			// The mirrored edge direction, crossed with the arguments swapped, gives (0.866, 0,
			// 0.5) for the side from (1, 0, 0) up to the top corner.
			vect2 = new clsVector3D(-Math.Cos(alpha), 0, Math.Sin(alpha));
			result = clsVector3D.Cross(vect1, vect2);
			normals.Add(clsVector3D.UnitVector(result));
			// Normal index 3 is used by the far end face, at y = 1.
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));
			
			int[] vF;

			vF = new int[4] { 0, 2, 3, 0 };
			faces.Add(vF);

			vF = new int[4] { 2, 5, 3, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 1, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 3, 4, 1 };
			faces.Add(vF);

			vF = new int[4] { 3, 5, 4, 3 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 2, 4 };
			faces.Add(vF);

			vF = new int[4] { 1, 5, 2, 2 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 5, 2 };
			faces.Add(vF);


		}

		/// <summary>
		/// The section in the y-z plane is the triangle (0, 0), (0, 2), (tan 67.5°, 1) ≈ (2.414,
		/// 1), extruded from x = 0 to x = 1.
		/// </summary>
		void LoadTaylorPrism()
		{
			double alpha = 3 * Math.PI / 8;

			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(0, 0, 2));
			vertices.Add(new clsVector3D(0, Math.Tan(alpha), 1));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(1, 0, 2));
			vertices.Add(new clsVector3D(1, Math.Tan(alpha), 1));

			normals.Add(clsVector3D.UnitVector(new clsVector3D(-1, 0, 0)));
			normals.Add(clsVector3D.UnitVector(new clsVector3D(1, 0, 0)));
			normals.Add(clsVector3D.UnitVector(new clsVector3D(0, -1, 0)));
			// (0, 1, -tan) is perpendicular to the edge from (0,0,0) to (0,tan,1) along that
			// slanted face, and (0, 1, tan) to the edge from (0,0,2) to (0,tan,1).
			clsVector3D vect1 = new clsVector3D(0, 1, -Math.Tan(alpha));
			normals.Add(clsVector3D.UnitVector(vect1));
			clsVector3D vect2 = new clsVector3D(0, 1, Math.Tan(alpha));
			normals.Add(clsVector3D.UnitVector(vect2));

			int[] vF;

			vF = new int[4] { 0, 1, 2, 0 };
			faces.Add(vF);

			vF = new int[4] { 3, 5, 4, 1 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 1, 2 };
			faces.Add(vF);

			vF = new int[4] { 1, 3, 4, 2 };
			faces.Add(vF);

			vF = new int[4] { 0, 2, 3, 3 };
			faces.Add(vF);

			vF = new int[4] { 3, 2, 5, 3 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 2, 4 };
			faces.Add(vF);

			vF = new int[4] { 2, 4, 5, 4 };
			faces.Add(vF);
		}

		/// <summary>
		/// Right triangle in the x-z plane with legs 1 along x and tan 30° ≈ 0.577 along z,
		/// extruded along y.
		/// </summary>
		void LoadLittrowPrism()
		{
			double alpha = Math.PI / 6;

			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(0, 0, Math.Tan(alpha)));
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(1, 1, 0));
			vertices.Add(new clsVector3D(0, 1, Math.Tan(alpha)));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(0, 0, -1));
			clsVector3D vect1 = new clsVector3D(0, 1, 0);
			normals.Add(vect1);
			// vect2 is the unit direction of the hypotenuse from (1, 0, 0) toward (0, 0, 0.577).
			// Crossing the unit +y vector with it gives (0.5, 0, 0.866), which already has unit
			// length and is stored as it is.
			clsVector3D vect2 = new clsVector3D(-Math.Cos(alpha), 0, Math.Sin(alpha));
			clsVector3D result = clsVector3D.Cross(vect1, vect2);
			normals.Add(result);
			normals.Add(new clsVector3D(0, -1, 0));

			int[] vF;

			vF = new int[4] { 0, 2, 3, 0 };
			faces.Add(vF);

			vF = new int[4] { 2, 5, 3, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 1, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 3, 4, 1 };
			faces.Add(vF);

			vF = new int[4] { 3, 5, 4, 2 };
			faces.Add(vF);

			// The y = 0 end uses normal 4, while the hypotenuse triangles after it use normal 3.
			vF = new int[4] { 0, 1, 2, 4 };
			faces.Add(vF);

			vF = new int[4] { 1, 5, 2, 3 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 5, 3 };
			faces.Add(vF);
		}

		/// <summary>
		/// Trapezoidal section in the y-z plane. The y = 0 base spans z = 0 to b, and the y = 1 top
		/// spans z = 1 to b − 1, so both slanted ends run at 45°.
		/// </summary>
		void LoadDovePrism()
		{
			double n = 1.5;
			// With n = 1.5, k = √3.5 ≈ 1.871 and b = 2k/(k − 1) ≈ 4.297, so the top runs from z =
			// 1 to ≈ 3.297. The shape needs k > 1, that is n > 1: at n = 1 the divisor is zero and
			// b becomes infinite.
			double k = Math.Sqrt(2 * n * n - 1);
			double b = 2 * k / (k - 1);


			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(1, 0, b));
			vertices.Add(new clsVector3D(0, 0, b));
			vertices.Add(new clsVector3D(0, 1, 1));
			vertices.Add(new clsVector3D(1, 1, 1));
			vertices.Add(new clsVector3D(1, 1, b - 1));
			vertices.Add(new clsVector3D(0, 1, b - 1));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(1, 0, 0));
			normals.Add(new clsVector3D(0, -1, 0));
			normals.Add(new clsVector3D(0, 1, 0));
			double a = 1 / Math.Sqrt(2);
			// The slanted end through the z = 0 edge takes (0, a, −a), and the one through z = b
			// takes (0, a, a).
			normals.Add(new clsVector3D(0, a, -a));
			normals.Add(new clsVector3D(0, a, a));

			int[] vF;

			vF = new int[4] { 0, 3, 4, 0 };
			faces.Add(vF);

			vF = new int[4] { 4, 3, 7, 0 };
			faces.Add(vF);

			vF = new int[4] { 1, 5, 2, 1 };
			faces.Add(vF);

			vF = new int[4] { 2, 5, 6, 1 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 3, 2 };
			faces.Add(vF);

			vF = new int[4] { 3, 1, 2, 2 };
			faces.Add(vF);

			vF = new int[4] { 4, 7, 5, 3 };
			faces.Add(vF);

			vF = new int[4] { 5, 7, 6, 3 };
			faces.Add(vF);

			vF = new int[4] { 0, 4, 1, 4 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 5, 4 };
			faces.Add(vF);

			vF = new int[4] { 3, 2, 7, 5 };
			faces.Add(vF);

			vF = new int[4] { 7, 2, 6, 5 };
			faces.Add(vF);
		}

		/// <summary>
		/// Parallelogram section in the y-z plane with corners (1,0), (2,0), (1,1) and (0,1),
		/// extruded along x. The two slanted sides run at 45°, which gives normals ±(0, 1, 1)/√2.
		/// </summary>
		void LoadRhomboidPrism()
		{
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(0, 2, 0));
			vertices.Add(new clsVector3D(0, 1, 1));
			vertices.Add(new clsVector3D(0, 0, 1));
			vertices.Add(new clsVector3D(1, 1, 0));
			vertices.Add(new clsVector3D(1, 2, 0));
			vertices.Add(new clsVector3D(1, 1, 1));
			vertices.Add(new clsVector3D(1, 0, 1));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(1, 0, 0));
			normals.Add(new clsVector3D(0, 0, -1));
			normals.Add(new clsVector3D(0, 0, 1));
			double a = 1 / Math.Sqrt(2);
			normals.Add(new clsVector3D(0, a, a));
			normals.Add(new clsVector3D(0, -a, -a));

			int[] vF;

			vF = new int[4] { 0, 2, 1, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 2, 0 };
			faces.Add(vF);

			vF = new int[4] { 4, 5, 6, 1 };
			faces.Add(vF);

			vF = new int[4] { 4, 6, 7, 1 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 4, 2 };
			faces.Add(vF);

			vF = new int[4] { 4, 1, 5, 2 };
			faces.Add(vF);

			vF = new int[4] { 3, 7, 2, 3 };
			faces.Add(vF);

			vF = new int[4] { 2, 7, 6, 3 };
			faces.Add(vF);

			vF = new int[4] { 2, 5, 1, 4 };
			faces.Add(vF);

			vF = new int[4] { 2, 6, 5, 4 };
			faces.Add(vF);

			vF = new int[4] { 3, 0, 4, 5 };
			faces.Add(vF);

			vF = new int[4] { 3, 4, 7, 5 };
			faces.Add(vF);
		}

		/// <summary>
		/// Right isosceles triangle (0,0), (0,1), (1,0) in the x-z plane, extruded along y. Only
		/// two vertices lie at x = 1, and the hypotenuse face takes direction (1, 0, 1).
		/// </summary>
		void LoadRightPrism()
		{
			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(0, 1, 1));
			vertices.Add(new clsVector3D(0, 0, 1));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(1, 1, 0));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(0, 0, -1));
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));
			normals.Add(clsVector3D.UnitVector(new clsVector3D(1, 0, 1)));

			int[] vF;

			vF = new int[4] { 0, 2, 1, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 3, 2, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 4, 1 };
			faces.Add(vF);

			vF = new int[4] { 4, 1, 5, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 2, 5, 2 };
			faces.Add(vF);

			vF = new int[4] { 0, 4, 3, 3 };
			faces.Add(vF);

			vF = new int[4] { 4, 2, 3, 4 };
			faces.Add(vF);

			vF = new int[4] { 4, 5, 2, 4 };
			faces.Add(vF);
		}

		/// <summary>
		/// Five-sided section in the x-z plane. From the unit corner at the origin, edges of length
		/// 1.2 leave (1, 0) along (cos 67.5°, sin 67.5°) and (0, 1) along (sin 67.5°, cos 67.5°).
		/// They end at ≈ (1.459, 1.109) and (1.109, 1.459), and that pair is joined by a face with
		/// direction (1, 0, 1). The section is extruded along y.
		/// </summary>
		void LoadPentaPrism()
		{
			double alpha = 3 * Math.PI / 8;

			vertices.Add(new clsVector3D(0, 0, 0));
			vertices.Add(new clsVector3D(1, 0, 0));
			vertices.Add(new clsVector3D(1 + 1.2 * Math.Cos(alpha), 0, 1.2 * Math.Sin(alpha)));
			vertices.Add(new clsVector3D(1.2 * Math.Sin(alpha), 0, 1 + 1.2 * Math.Cos(alpha)));
			vertices.Add(new clsVector3D(0, 0, 1));
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(1, 1, 0));
			vertices.Add(new clsVector3D(1 + 1.2 * Math.Cos(alpha), 1, 1.2 * Math.Sin(alpha)));
			vertices.Add(new clsVector3D(1.2 * Math.Sin(alpha), 1, 1 + 1.2 * Math.Cos(alpha)));
			vertices.Add(new clsVector3D(0, 1, 1));

			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(0, 0, -1));
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));
			// (0, 1, 0) × 1.2·(cos, 0, sin) points along (sin 67.5°, 0, −cos 67.5°) ≈ (0.924, 0,
			// −0.383), the face from vertex 1 to vertex 2.
			clsVector3D vect1 = new clsVector3D(0, 1, 0);
			clsVector3D vect2 = new clsVector3D(1.2 * Math.Cos(alpha), 0, 1.2 * Math.Sin(alpha));
			clsVector3D result = clsVector3D.Cross(vect1, vect2);
			normals.Add(clsVector3D.UnitVector(result));
			normals.Add(clsVector3D.UnitVector(new clsVector3D(1, 0, 1)));
			vect2 = new clsVector3D(1.2 * Math.Sin(alpha), 0, 1.2 * Math.Cos(alpha));
			// Swapping the arguments gives direction (−cos, 0, sin) ≈ (−0.383, 0, 0.924) for the
			// face from vertex 3 to vertex 4. It is the mirror image of normal 4 through the plane
			// x = z.
			result = clsVector3D.Cross(vect2, vect1);
			normals.Add(clsVector3D.UnitVector(result));

			int[] vF;

			vF = new int[4] { 0, 4, 5, 0 };
			faces.Add(vF);

			vF = new int[4] { 4, 9, 5, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 5, 6, 1 };
			faces.Add(vF);

			vF = new int[4] { 6, 1, 0, 1 };
			faces.Add(vF);

			vF = new int[4] { 5, 9, 6, 2 };
			faces.Add(vF);

			vF = new int[4] { 6, 9, 8, 2 };
			faces.Add(vF);

			vF = new int[4] { 6, 8, 7, 2 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 4, 3 };
			faces.Add(vF);

			vF = new int[4] { 4, 1, 3, 3 };
			faces.Add(vF);

			vF = new int[4] { 1, 2, 3, 3 };
			faces.Add(vF);

			vF = new int[4] { 1, 7, 2, 4 };
			faces.Add(vF);

			vF = new int[4] { 1, 6, 7, 4 };
			faces.Add(vF);

			vF = new int[4] { 2, 7, 3, 5 };
			faces.Add(vF);

			vF = new int[4] { 3, 7, 8, 5 };
			faces.Add(vF);

			vF = new int[4] { 3, 8, 9, 6 };
			faces.Add(vF);

			vF = new int[4] { 4, 3, 9, 6 };
			faces.Add(vF);
		}

		/// <summary>
		/// Keeps the pentaprism's x = 0 side, its (1, 0, 1) face and its face from (1.109, 1.459)
		/// to (0, 1), and cuts off the rest along the diagonal plane x = z.
		/// </summary>
		void LoadHalfPentaPrism()
		{
			double alpha = 3 * Math.PI / 8;

			vertices.Add(new clsVector3D(0, 0, 0));
			// v is half of 1.2·sin + 1 + 1.2·cos, ≈ 1.284. So (v, v) lies on x = z and on the
			// plane x + z ≈ 2.568 through vertex 2, which is the plane of the pentaprism's (1, 0,
			// 1) face.
			double v = 0.6 * Math.Sin(alpha) + 0.5 + 0.6 * Math.Cos(alpha);
			vertices.Add(new clsVector3D(v, 0, v));
			vertices.Add(new clsVector3D(1.2 * Math.Sin(alpha), 0, 1 + 1.2 * Math.Cos(alpha)));
			vertices.Add(new clsVector3D(0, 0, 1));
			vertices.Add(new clsVector3D(0, 1, 0));
			vertices.Add(new clsVector3D(v, 1, v));
			vertices.Add(new clsVector3D(1.2 * Math.Sin(alpha), 1, 1 + 1.2 * Math.Cos(alpha)));
			vertices.Add(new clsVector3D(0, 1, 1));

			normals.Add(new clsVector3D(-1, 0, 0));
			clsVector3D vect1 = new clsVector3D(0, 1, 0);
			clsVector3D vect2 = new clsVector3D(1, 0, 1);
			// (0, 1, 0) × (1, 0, 1) = (1, 0, −1), the diagonal cut's direction, pointing away from
			// the region z > x that holds the solid.
			clsVector3D result = clsVector3D.Cross(vect1, vect2);
			normals.Add(clsVector3D.UnitVector(result));
			normals.Add(clsVector3D.UnitVector(vect2));
			vect2 = new clsVector3D(Math.Sin(alpha), 0, Math.Cos(alpha));
			result = clsVector3D.Cross(vect2, vect1);
			normals.Add(clsVector3D.UnitVector(result));
			normals.Add(new clsVector3D(0, 1, 0));
			normals.Add(new clsVector3D(0, -1, 0));

			int[] vF;

			vF = new int[4] { 0, 3, 7, 0 };
			faces.Add(vF);

			vF = new int[4] { 0, 7, 4, 0 };
			faces.Add(vF);

			// Face order here differs from normal order: normal 4 (+y) serves the y = 1 end and
			// normal 5 the y = 0 end.
			vF = new int[4] { 4, 7, 5, 4 };
			faces.Add(vF);

			vF = new int[4] { 7, 6, 5, 4 };
			faces.Add(vF);

			vF = new int[4] { 0, 1, 3, 5 };
			faces.Add(vF);

			vF = new int[4] { 1, 2, 3, 5 };
			faces.Add(vF);

			vF = new int[4] { 0, 5, 1, 1 };
			faces.Add(vF);

			vF = new int[4] { 0, 4, 5, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 6, 2, 2 };
			faces.Add(vF);

			vF = new int[4] { 1, 5, 6, 2 };
			faces.Add(vF);

			vF = new int[4] { 3, 2, 7, 3 };
			faces.Add(vF);

			vF = new int[4] { 2, 6, 7, 3 };
			faces.Add(vF);
		}

		/// <summary>
		/// Corners come from FindVertices here: normal i with b[i] bounds the half-space normal · p
		/// ≤ b[i]. This gives 0 ≤ x ≤ 1, y·cot 67.5° ≤ z ≤ 2 − y·cot 67.5°, x + y ≥ 0.5 and x − y ≤
		/// 0.5.
		/// </summary>
		void LoadSchmidtPrism()
		{
			List<clsVector3D> v;
			List<double> b = new List<double>();
			double alpha = 3 * Math.PI / 8;
			double c = 1 / Math.Sqrt(2);

			// This list is both the face-normal list and the FindVertices input, so its order sets
			// the normal indices in the faces and the order of the returned corners.
			normals.Add(new clsVector3D(-1, 0, 0));
			normals.Add(new clsVector3D(1, 0, 0));
			normals.Add(new clsVector3D(0, Math.Cos(alpha), Math.Sin(alpha)));
			normals.Add(new clsVector3D(0, Math.Cos(alpha), -Math.Sin(alpha)));
			normals.Add(new clsVector3D(-c, -c, 0));
			normals.Add(new clsVector3D(c, -c, 0));
			// b[4] = −0.5c with normal (−c, −c, 0) means x + y ≥ 0.5, and b[5] means x − y ≤ 0.5;
			// these two meet in the edge x = 0.5, y = 0.
			b.Add(0);
			b.Add(1);
			b.Add(2 * Math.Sin(alpha));
			b.Add(0);
			b.Add(-0.5 * c);
			b.Add(0.5 * c);


			// For these planes the 20 triples give 8 corners, in triple order: (0, 2.414, 1), (0,
			// 0.5, 1.793), (0, 0.5, 0.207), then the same three at x = 1, then (0.5, 0, 2) and
			// (0.5, 0, 0). The copy below makes vertices 0–2 the x = 0 triangle from low z up, 3
			// and 4 the edge points, and 5–7 the x = 1 counterparts of 0–2. Changing planes or b
			// means rechecking these indices.
			v = FindVertices(normals, b);
			vertices.Add(v[2]);
			vertices.Add(v[1]);
			vertices.Add(v[0]);
			vertices.Add(v[7]);
			vertices.Add(v[6]);
			vertices.Add(v[5]);
			vertices.Add(v[4]);
			vertices.Add(v[3]);

			int[] vF;

			vF = new int[4] { 0, 1, 2, 0 };
			faces.Add(vF);

			vF = new int[4] { 5, 7, 6, 1 };
			faces.Add(vF);

			vF = new int[4] { 1, 7, 2, 2 };
			faces.Add(vF);

			vF = new int[4] { 1, 6, 7, 2 };
			faces.Add(vF);

			vF = new int[4] { 1, 4, 6, 2 };
			faces.Add(vF);

			vF = new int[4] { 0, 2, 7, 3 };
			faces.Add(vF);

			vF = new int[4] { 0, 7, 5, 3 };
			faces.Add(vF);

			vF = new int[4] { 0, 5, 3, 3 };
			faces.Add(vF);

			vF = new int[4] { 3, 1, 0, 4 };
			faces.Add(vF);

			vF = new int[4] { 3, 4, 1, 4 };
			faces.Add(vF);

			vF = new int[4] { 3, 5, 6, 5 };
			faces.Add(vF);

			vF = new int[4] { 3, 6, 4, 5 };
			faces.Add(vF);
		}

		/// <summary>
		/// Writes the current mesh to a WaveFront OBJ file.
		/// </summary>
		/// <param name="filename">The name of the target file.</param>
		public void ExportObjFile(string filename)
		{
			// FileInfo supplies only the bare file name for the header line. The stream below uses
			// FileMode.Create, so an existing file of that name is overwritten.
			FileInfo fi = new FileInfo(filename);

			// create the writer
			FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter(fs);

			// write an identification comment to the file
			sw.WriteLine(string.Format("# {0}", fi.Name));
			sw.WriteLine("#");
			sw.WriteLine();

			// store all vertices
			for (int i = 0; i < vertices.Count; i++)
			{
				// InvariantCulture writes a period as the decimal mark on any system locale, and
				// f3 rounds to three places, so tan 67.5° is written as 2.414.
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0:f3} {1:f3} {2:f3}",
					vertices[i].X, vertices[i].Y, vertices[i].Z));
			}
			sw.WriteLine();

			// store all vertex normals

			for (int i = 0; i < normals.Count; i++)
			{
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "vn {0:f3} {1:f3} {2:f3}",
					normals[i].X, normals[i].Y, normals[i].Z));
			}
			sw.WriteLine();

			for (int i = 0; i < faces.Count; i++)
			{
				// OBJ counts from 1, hence the +1 on all four entries. The v//vn form names a
				// vertex and a normal with no texture coordinate, so face {0, 2, 3, 0} is written
				// as "f 1//1 3//1 4//1".
				sw.WriteLine(string.Format("f {0}//{3} {1}//{3} {2}//{3}",
					 (faces[i][0] + 1), (faces[i][1] + 1), (faces[i][2] + 1), (faces[i][3]+1)));
			}

			// close the file and dispose it
			sw.WriteLine();
			// Closing the writer flushes its buffered text to the file; unflushed lines would be
			// lost.
			sw.Close();
			fs.Dispose();
		}

		/// <summary>
		/// Calculates the vertices of a polyhedron from a set of n equations that correspond to each of the 
		/// n faces of the polyhedron. Every combination of three faces whose normals are independent is
		/// intersected, and the intersection point is kept when it lies on the inner side of all faces.
		/// The normal vectors are assumed to be exterior normals.
		/// </summary>
		public List<clsVector3D> FindVertices(List<clsVector3D> nvecs, List<double> b)
		{
			// Row i of A holds normal i and row i of B its offset, so each row states normal_i · p
			// ≤ b_i.
			GeneralMatrix A = new GeneralMatrix(nvecs.Count, 3);
			GeneralMatrix B = new GeneralMatrix(b.Count, 1);
			List<clsVector3D> v = new List<clsVector3D>();
			double eps = 0.0000001; // tolerance for ax <= b
			int n = b.Count;
			for (int i = 0; i < n; i++)
			{
				A.SetElement(i, 0, nvecs[i].X);
				A.SetElement(i, 1, nvecs[i].Y);
				A.SetElement(i, 2, nvecs[i].Z);
				B.SetElement(i, 0, b[i]);
			}

			// Each unordered triple i < j < k is visited once, giving n(n−1)(n−2)/6 triples, or 20
			// for six planes. With fewer than three planes the loops never run and the list comes
			// back empty.
			for (int i = 0; i < n - 2; i++)
			{
				for (int j = i + 1; j < n - 1; j++)
				{
					for (int k = j + 1; k < n; k++)
					{
						GeneralMatrix aa = new GeneralMatrix(3, 3);
						GeneralMatrix bb = new GeneralMatrix(3, 1);

						aa.SetElement(0, 0, A.GetElement(i, 0)); aa.SetElement(0, 1, A.GetElement(i, 1)); aa.SetElement(0, 2, A.GetElement(i, 2));
						aa.SetElement(1, 0, A.GetElement(j, 0)); aa.SetElement(1, 1, A.GetElement(j, 1)); aa.SetElement(1, 2, A.GetElement(j, 2));
						aa.SetElement(2, 0, A.GetElement(k, 0)); aa.SetElement(2, 1, A.GetElement(k, 1)); aa.SetElement(2, 2, A.GetElement(k, 2));

						bb.SetElement(0, 0, B.GetElement(i, 0));
						bb.SetElement(1, 0, B.GetElement(j, 0));
						bb.SetElement(2, 0, B.GetElement(k, 0));

						// Rank 3 means the three normals are independent and their planes meet in
						// one point. Triples with a parallel pair, such as x = 0 with x = 1, fail
						// here and are skipped.
						if (aa.Rank() == 3)
						{
							bool test = true;
							// The intersection point comes from the inverse. It is then tested
							// against every plane, its own three included, to reject points
							// outside any other half-space.
							GeneralMatrix xsol = aa.Inverse() * bb;
							GeneralMatrix testB = A * xsol; //  should be less than or equal to original.
								for (int l = 0; l < n; l++)
								{
									// Without the tolerance, rounding could make a point's own
									// three planes reject it.
									if (testB.GetElement(l, 0) - eps > B.GetElement(l, 0))
									{
										test = false;
									}
								}

							if (test)
							{
								// A corner where more than three planes meet passes once for each
								// independent triple among them and is added that many times.
								// Points come out in triple order, which the Schmidt loader's
								// index copy depends on.
								v.Add(new clsVector3D(xsol.GetElement(0, 0), xsol.GetElement(1, 0), xsol.GetElement(2, 0)));
							}
						}

					}
				}

			}

			return v;
		}

		public void FindVertices()
		{
			// Column i of A is the normal of plane i, and B[i] is its offset: the six faces of the
			// unit cube, with x, y and z each bounded by 0 and 1.
			double[,] A = new double[3, 6];
			double[] B = null;

			A[0, 0] = -1; A[1, 0] = 0; A[2, 0] = 0;
			A[0, 1] = 1; A[1, 1] = 0; A[2, 1] = 0;
			A[0, 2] = 0; A[1, 2] = -1; A[2, 2] = 0;
			A[0, 3] = 0; A[1, 3] = 1; A[2, 3] = 0;
			A[0, 4] = 0; A[1, 4] = 0; A[2, 4] = -1;
			A[0, 5] = 0; A[1, 5] = 0; A[2, 5] = 1;



			B = new double[6] { 0, 1, 0, 1, 0, 1 };

			int nf = A.GetLength(1); //  number of planes

			List<clsPoint3D> v = new List<clsPoint3D>();
			for (int i = 0; i < nf - 2; i++)
			{
				for (int j = i + 1; j < nf - 1; j++)
				{
					for (int k = j + 1; k < nf; k++)
					{
						GeneralMatrix aa = new GeneralMatrix(3, 3);
						GeneralMatrix bb = new GeneralMatrix(3, 1);

						aa.SetElement(0, 0, A[0, i]);
						aa.SetElement(0, 1, A[1, i]);
						aa.SetElement(0, 2, A[2, i]);
						aa.SetElement(1, 0, A[0, j]);
						aa.SetElement(1, 1, A[1, j]);
						aa.SetElement(1, 2, A[2, j]);
						aa.SetElement(2, 0, A[0, k]);
						aa.SetElement(2, 1, A[1, k]);
						aa.SetElement(2, 2, A[2, k]);

						bb.SetElement(0, 0, B[i]);
						bb.SetElement(1, 0, B[j]);
						bb.SetElement(2, 0, B[k]);

						// Only triples with one plane from each axis pair have rank 3, so the 20
						// triples give exactly the 8 cube corners, and every point found is a
						// corner without further testing.
						if (aa.Rank() == 3)
						{
							GeneralMatrix xx = aa.Inverse() * bb;
							v.Add(new clsPoint3D(xx.GetElement(0, 0), xx.GetElement(1, 0), xx.GetElement(2, 0)));
						}
					}
				}
			}
		}
	}
}
