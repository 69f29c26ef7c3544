/*
 * Models a 3D coordinate frame as an origin point, three axis vectors and a handedness flag.
 * Constructors copy the incoming point and vectors into new objects, so later changes to the
 * caller's objects do not reach the frame. The full constructor turns the given X and Y directions
 * into unit vectors and derives the third axis by a cross product. Copy rebuilds a frame through
 * that same constructor. Two static helpers build 4x4 homogeneous rotation and translation
 * matrices.
 */
using System;

namespace Theta
{
	public class clsCoordinateSystem
	{
		//members
		clsPoint3D origin;
		clsVector3D v1, v2, v3;
		bool rightHanded;

		public clsCoordinateSystem()
		{
			rightHanded = true;
			origin = new clsPoint3D();
			v1 = new clsVector3D(1, 0, 0);
			v2 = new clsVector3D(0, 1, 0);
			v3 = new clsVector3D(0, 0, 1);
		}

		public clsCoordinateSystem(clsPoint3D originPoint, clsVector3D XVector, clsVector3D YVector, CoordinateSystemHandedness handedness)
		{
			origin = new clsPoint3D(originPoint.X, originPoint.Y, originPoint.Z);

			v1 = new clsVector3D(XVector.X, XVector.Y, XVector.Z);
			v1 = clsVector3D.UnitVector(v1);
			v2 = new clsVector3D(YVector.X, YVector.Y, YVector.Z);
			v2 = clsVector3D.UnitVector(v2);
			rightHanded = (handedness == CoordinateSystemHandedness.righthanded);
			// The third axis comes from a cross product of the two unit vectors and is not
			// normalized again, so it is unit length only when X and Y are perpendicular. For
			// example, X=(2,0,0) and Y=(0,3,0) give v1=(1,0,0), v2=(0,1,0), and v3=(0,0,1) when
			// right-handed or (0,0,-1) when left-handed.
			if (handedness == CoordinateSystemHandedness.righthanded)
			{//right handed
				v3 = clsVector3D.Cross(v1, v2);
			}
			else
			{
				v3 = clsVector3D.Cross(v2, v1);
			}
		}

		public clsCoordinateSystem(clsPoint3D originPoint)
		{
			rightHanded = true;
			clsStopWatch sp = new clsStopWatch();
			sp.Mark();
			origin = new clsPoint3D(originPoint.X, originPoint.Y, originPoint.Z);
			sp.Mark();
			v1 = new clsVector3D(1, 0, 0);
			sp.Mark();
			v2 = new clsVector3D(0, 1, 0);
			sp.Mark();
			v3 = new clsVector3D(0, 0, 1);
			sp.Mark();
		}

      
		public clsPoint3D Origin
		{
			get { return origin; }
			set { origin = value; }
		}
		public clsVector3D V1{ get{ return v1; }}
		public clsVector3D V2{ get { return v2; } }
		public clsVector3D V3{ get { return v3; } }
		public bool RightHanded
		{
			get { return rightHanded; }
			set { rightHanded = value; }
		}

		/// <summary>
		/// Because it goes through the full constructor, the copy's V3 is recomputed from V1, V2
		/// and the current RightHanded flag. The RightHanded setter does not change v3 here.
		/// </summary>
		public clsCoordinateSystem Copy()
		{
			CoordinateSystemHandedness handy = CoordinateSystemHandedness.lefthanded;
			if (rightHanded == true){handy = CoordinateSystemHandedness.righthanded;}

			return new clsCoordinateSystem(new clsPoint3D(origin.X, origin.Y, origin.Z), new clsVector3D(v1.X, v1.Y, v1.Z), new clsVector3D(v2.X, v2.Y, v2.Z), handy);
		}


		public static DotNetMatrix.GeneralMatrix RigidBodyRotationMatrix(double xAxisRotation, double yAxisRotation, double zAxisRotation)
		{
			double cosOfX = System.Math.Cos(xAxisRotation);
			double sinOfX = System.Math.Sin(xAxisRotation);
			double cosOfY = System.Math.Cos(yAxisRotation);
			double sinOfY = System.Math.Sin(yAxisRotation);
			double cosOfZ = System.Math.Cos(zAxisRotation);
			double sinOfZ = System.Math.Sin(zAxisRotation);

			// Elements not set below remain zero. With all three angles zero, every cosine is 1
			// and every sine is 0, which gives the identity matrix.
			DotNetMatrix.GeneralMatrix mat = new DotNetMatrix.GeneralMatrix(4,4);
			mat.SetElement(0,0,  (cosOfZ*cosOfY) + (sinOfX*sinOfY*sinOfZ)	);
			mat.SetElement(0,1,  (sinOfZ*cosOfY) - (sinOfX*sinOfY*cosOfZ));
			mat.SetElement(0,2,		(cosOfX*sinOfY)	  );

			mat.SetElement(1,0,  (-sinOfZ*cosOfX) 	);
			mat.SetElement(1,1,  (cosOfZ*cosOfX) 	   );
			mat.SetElement(1,2,		sinOfX   );

			mat.SetElement(2,0,  (sinOfZ*sinOfX*cosOfY) - (cosOfZ*sinOfY)	);
			mat.SetElement(2,1,  (-cosOfZ * sinOfX * cosOfY) - (sinOfZ*sinOfY)   );
			mat.SetElement(2,2,		 (cosOfX*cosOfY)	  );

			mat.SetElement(3,3,		1);

			return mat;
		}

		public static DotNetMatrix.GeneralMatrix RigidBodyTranslationMatrix(double xShift, double yShift, double zShift)
		{
		/*		Translation matrix
		   1     0     0     x
		   0     1     0     y
		   0     0     1     z
		   0     0     0     1
		*/
			DotNetMatrix.GeneralMatrix mat = new DotNetMatrix.GeneralMatrix(4,4);
			// The shifts go in the last column, so multiplying a column vector (x,y,z,1) adds them
			// to x, y and z.
			mat.SetElement(0,3,xShift);	
			mat.SetElement(1,3,yShift);	
			mat.SetElement(2,3,zShift);	
			mat.SetElement(0,0,1);
			mat.SetElement(1,1,1);
			mat.SetElement(2,2,1);
			mat.SetElement(3,3,1);

			return mat;

		}

	}//end class
}
