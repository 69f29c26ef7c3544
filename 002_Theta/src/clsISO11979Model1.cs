using System;
using System.Collections.Generic;
using System.Drawing;

namespace Theta
{
	/// <summary>
	/// Defines a reference model according to the ISO-11979-2
	/// Uses the simplified Arizona Eye model 1 as prescribed in the standard
	/// </summary>
	public class clsISO11979Model1
	{
		public clsISO11979Model1()
		{
		}


	/// <summary>
	/// Builds the Model 1 according to the ISO 11979-3, the model is stated in section 6.1.5.
	/// </summary>
	/// <param name="R1IOL">radius of the anterior surface of the IOL in mm</param>
	/// <param name="K1IOL">aspheric constant of the anterior surface of the IOL</param>
	/// <param name="R2IOL">radius of the posterior surfcae of the IOL in mm</param>
	/// <param name="K2IOL">aspheric constant of the surface posterior surface of the IOL</param>
	/// <param name="thickness">thickness of the IOL in mm (ISO tolerance is 0.01mm)</param>
	/// <param name="index">index of refraction of the IOL at 546nm for the FDA </param>
	/// <returns></returns>
		public static clsOpticalSystem2 GetModel(double R1IOL, double K1IOL, double R2IOL, double K2IOL, double thickness, double index)
		{
			//Build the surface data of the model with the optical values data
			clsVector3D theNormVect = new clsVector3D(0, 0, 1);
			// Thickness is taken from the gap after the posterior lens surface, 10.0 - thickness,
			// so the window stays at a fixed position; a thickness over 10 mm would give a
			// negative gap.
			List<clsOpticalSurface> newSurfaces = new List<clsOpticalSurface>();
			double lastOpticalPosition = double.NegativeInfinity;

			// Object plane
			clsPlaneSurface firstSurface = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive);
			firstSurface.SurfaceAperture = new clsAperture(0.0);
			firstSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
			newSurfaces.Add(firstSurface);

			//doubleted cornea model
			lastOpticalPosition = 0;
			clsCoordinateSystem doubletCornerCoordSys = new clsCoordinateSystem();
			doubletCornerCoordSys.Origin.Z = lastOpticalPosition;

			// Three surfaces make the cemented doublet: 1.62 glass, 5.21 mm; 1.694 glass, 1.72 mm;
			// then air.
			double radiusDoublet = 24.59;//This is based on the model stated in the standard
			double thickCurvature = 0;//set it to zero to create a sphere is validated

			clsConicSurface doubleted = new clsConicSurface(doubletCornerCoordSys, radiusDoublet, thickCurvature)
			{
				Name="Doublet",
				SurfaceAperture = new clsAperture(8.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.62)//also validated independent with metal opitcs
			};
			newSurfaces.Add(doubleted);

			lastOpticalPosition += 5.21;
			clsCoordinateSystem doubletedCoordSys2 = new clsCoordinateSystem();
			doubletedCoordSys2.Origin.Z = lastOpticalPosition;

			radiusDoublet = -15.58;
			thickCurvature = 0;//set it to zero to create a sphere is validated

			clsConicSurface doubleted2 = new clsConicSurface(doubletedCoordSys2, radiusDoublet, thickCurvature)
			{
				Name="",
				SurfaceAperture = new clsAperture(8.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.694)
			};
			newSurfaces.Add(doubleted2);

			lastOpticalPosition += 1.72;
			clsCoordinateSystem doubletedCoordSys3 = new clsCoordinateSystem();
			doubletedCoordSys3.Origin.Z = lastOpticalPosition;

			radiusDoublet = -90.2;
			thickCurvature = 0;//set it to zero to create a sphere is validated

			clsConicSurface doubleted3 = new clsConicSurface(doubletedCoordSys3, radiusDoublet, thickCurvature)
			{
				Name = "",
				SurfaceAperture = new clsAperture(8.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air)
			};
			newSurfaces.Add(doubleted3);
			lastOpticalPosition += 3.0;

			//cornea Surface

			clsPlaneSurface cornea1Surf = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name = "",
				SurfaceAperture = new clsAperture(16.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.519)
			};
			newSurfaces.Add(cornea1Surf);
			//corneal depth
			lastOpticalPosition += 6.0;

			clsPlaneSurface cornea2Surf = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name = "",
				SurfaceAperture = new clsAperture(16.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336)
			};
			newSurfaces.Add(cornea2Surf);

			lastOpticalPosition += 6.25;//This is specified in the ISO and is validated

			//iris
			clsPlaneSurface irisSurf = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name = "iris",
				SurfaceAperture = new clsAperture(1.50),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336)//this is independently validated by metal-optics
			};
			newSurfaces.Add(irisSurf);


			// Stop index is taken from the list count instead of a hard-coded number, so adding
			// surfaces before the iris keeps the stop on the iris.
			int iris_index = newSurfaces.Count -1;
			lastOpticalPosition += 0.0; //validated by metal optics

			clsCoordinateSystem AntIOLCoordSys = new clsCoordinateSystem();
			AntIOLCoordSys.Origin.Z = lastOpticalPosition;
			double radIOL = R1IOL;
			double kappaIOL = K1IOL;//set it to zero to create a sphere

			clsConicSurface AntIOL = new clsConicSurface(AntIOLCoordSys, radIOL, kappaIOL)
			{
				Name = "Anterior IOL",
				SurfaceAperture = new clsAperture(3.00),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(index)
			};
			newSurfaces.Add(AntIOL);

			lastOpticalPosition += thickness;
			clsCoordinateSystem PostIOLCoordSys = new clsCoordinateSystem();
			PostIOLCoordSys.Origin.Z = lastOpticalPosition;

			radIOL = R2IOL;
			kappaIOL = K2IOL;//set it to zero to create a sphere

			clsConicSurface PostIOL = new clsConicSurface(PostIOLCoordSys, radIOL, kappaIOL)
			{
				Name = "Posterior IOL",
				SurfaceAperture = new clsAperture(3.00),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336)
			};
			newSurfaces.Add(PostIOL);

			// Example: with thickness 1.0, the anterior lens is at the iris, the posterior lens is
			// 1.0 mm behind it, and the rear window is 9.0 mm further, 10 mm from the iris in all.
			lastOpticalPosition += (10.0 - thickness);//validated

			clsPlaneSurface cornea3Surf = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name = "",
				SurfaceAperture = new clsAperture(16.00),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.519)
			};
			newSurfaces.Add(cornea3Surf);
			lastOpticalPosition += 6.0;//This is specified in the ISO and is validated via metal-optics

			clsPlaneSurface cornea4Surf = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name="",
				SurfaceAperture = new clsAperture(16.00),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air)
			};
			newSurfaces.Add(cornea4Surf);
			// Air gap from the rear window to the image plane.
			lastOpticalPosition += 9.25;//validated

			// Image plane
			clsPlaneSurface planeSurfaceImage = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive)
			{
				Name = "Image Plane",
				SurfaceAperture = new clsAperture(16.00),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air)
			};
			newSurfaces.Add(planeSurfaceImage);

			//put stop at iris

			// Create a filed
			clsFieldGroup testFieldGroup1 = new clsFieldGroup(FieldType.ObjectAngle);
			testFieldGroup1.Fields.Add(new clsPoint2D(0.0, 0.0));
			testFieldGroup1.Weights.Add(1.0);

			// //create a wavelength
			clsWavelengthGroup testWaveLengthGroup1 = new clsWavelengthGroup(standardWavelengths.photopicPeak);
			int intIrisIndex = iris_index;
			// A physical stop at the iris, unlike the entrance-pupil stops of the Gullstrand
			// models.
			clsApertureStop testStop = new clsApertureStop(new clsAperture(1.50), intIrisIndex, ApertureStopType.PhysicalStop);
			clsOpticalSystem2 newGullstrand = new clsOpticalSystem2(newSurfaces, testFieldGroup1, testWaveLengthGroup1, testStop);
			return newGullstrand;
		}

	}
}
