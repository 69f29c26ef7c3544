using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// Builds the LeGrand form of the Gullstrand Model
	/// </summary>
	public class clsGullstrandLeGrandEyeModel
	{
		public clsGullstrandLeGrandEyeModel()
		{

	}

		public static clsOpticalSystem2 GetModel()
		{
			return GetModel(false, false);
		}
	/// <summary>
	/// Builds the Gullstrand but uses an exact equation rather than an approximaiton for curvature and disntance.
	/// </summary>
	/// <returns>Gullstrand equation</returns>
		public static clsOpticalSystem2 GetModel(bool isAccommodated, bool isReversed)
		{
			if (!isReversed)
			{
				//No accommodation, forward trace
				List<clsOpticalSurface> theBasicSurfaces = GetBaseSurfaces(isAccommodated);
				//put stop at iris

				// Create a filed
				clsFieldGroup testFieldGroup1 = new clsFieldGroup(FieldType.ObjectAngle);
				testFieldGroup1.Fields.Add(new clsPoint2D(0.0, 0.0));
				testFieldGroup1.Weights.Add(1.0);

				// //create a wavelength
				clsWavelengthGroup testWaveLengthGroup1 = new clsWavelengthGroup(standardWavelengths.nd);
				// Index 3 is the iris here as well: object, anterior cornea, posterior cornea,
				// iris.
				int intIrisIndex = 3;
				clsApertureStop testStop = new clsApertureStop(new clsAperture(1.5), intIrisIndex, ApertureStopType.EntrancePupil);
				clsOpticalSystem2 newGullstrand = new clsOpticalSystem2(theBasicSurfaces, testFieldGroup1, testWaveLengthGroup1, testStop);
				return newGullstrand;
			}
			else
			{
				List<clsOpticalSurface> theBasicSurfacesRev = GetBaseSurfacesReversed(isAccommodated);
				//put stop at iris
				// Create a filed
				clsFieldGroup testFieldGroup2 = new clsFieldGroup(FieldType.ObjectHeight);
				testFieldGroup2.Fields.Add(new clsPoint2D(0.0, 0.0));
				testFieldGroup2.Weights.Add(1.0);
				testFieldGroup2.Fields.Add(new clsPoint2D(0.0, 5.0));
				testFieldGroup2.Weights.Add(1.0);

				// //create a wavelength
				clsWavelengthGroup testWaveLengthGroup2 = new clsWavelengthGroup(standardWavelengths.nd);
				// This reversed list has two fewer lens surfaces than the exact model, so the stop
				// index differs from the exact model's 5 and must be kept in step with the surface
				// count.
				int intRevIrisIndex = 3;
				clsApertureStop testStop = new clsApertureStop(new clsAperture(1.5), intRevIrisIndex, ApertureStopType.EntrancePupil);//The index will be at the first surface of the surface group pasesd to the sytem.
				clsOpticalSystem2 reversedGullstrand = new clsOpticalSystem2(theBasicSurfacesRev, testFieldGroup2, testWaveLengthGroup2, testStop);
				return reversedGullstrand;
			}
			
		}

		//Build the surface data of the Gullstrand model using as many exact formulas that can be used
		private static List<clsOpticalSurface> GetBaseSurfaces(bool isAccommodated)
		{
			clsVector3D theNormVect = new clsVector3D(0, 0, 1);
			List<clsOpticalSurface> newSurfaces = new List<clsOpticalSurface>();
			double lastOpticalPosition = double.NegativeInfinity;

			// Object plane
			clsPlaneSurface firstSurface = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive);
			firstSurface.SurfaceAperture = new clsAperture(0.0);
			firstSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
			newSurfaces.Add(firstSurface);

			//Anterior Cornea Based on distance from the air to the cornea (COR) as stated in Gullstrand (page 286)
			lastOpticalPosition = 0;
			clsCoordinateSystem CornerAntCoordSys = new clsCoordinateSystem();
			CornerAntCoordSys.Origin.Z = lastOpticalPosition;

			double dbRadiusEye = 7.7;//This is based on the Gullstrand's formula for a radius of 7.7
			double dbKappaEye = 0;//set it to zero to create a sphere

			clsConicSurface AntCornea = new clsConicSurface(CornerAntCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Ant. Cornea",
				SurfaceAperture = new clsAperture(6.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.376, 57.1)
			};
			newSurfaces.Add(AntCornea);


			//Posterior cornea defined as 0.5 mm from the anterio cornea
			lastOpticalPosition += 0.5;
			clsCoordinateSystem CornerPostCoordSys = new clsCoordinateSystem();
			CornerPostCoordSys.Origin.Z = lastOpticalPosition;

			dbRadiusEye = 6.8;//This is based on the Gullstrand's formula for a radius of 6.8
			dbKappaEye = 0;

			clsConicSurface PostCornea = new clsConicSurface(CornerPostCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Post. Cornea",
				SurfaceAperture = new clsAperture(6.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336, 61.3)
			};
			newSurfaces.Add(PostCornea);

			//Note, the depth of the eye with and with out accomodation is kept consistent through the rest of the surfaces. 
			if (isAccommodated)
			{
				lastOpticalPosition += 2.7;//This is specicified in Gullstrand for accommodation of the eye
			}
			else
			{
				lastOpticalPosition += 2.7 + 0.4;//This is specicified in Gullstrand's Wave Theory (page 298)
			}
			//Defining the iris is an easy task since we will not need exact formula (ray tracing through air)
			clsPlaneSurface theIris = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive)
			{
				Name = "Iris",
				SurfaceAperture = new clsAperture(6.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336, 61.3)
			};
			newSurfaces.Add(theIris);

			//setup the lens, in the respective order, to define the curvature and hence set the power properly
			lastOpticalPosition += 0.0;//put the lens right after the stop, note, stop is not directly defined in our model, however, the aperture set by the stop is defined as the aperture of the respective lens
			clsCoordinateSystem AntEyeLensCoordSys = new clsCoordinateSystem();
			AntEyeLensCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated == true)
			{
				dbRadiusEye = 5.33;
			}
			else
			{//this specified in gullstrand on page 284
				dbRadiusEye = 10;
			}

			dbKappaEye = 0;//set it to zero to create a sphere
			clsConicSurface AntEyeLens = new clsConicSurface(AntEyeLensCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Ant. Lens",
				SurfaceAperture = new clsAperture(4.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.4085, 51.9)//this specified in gulstrand 1909 paper
			};
			newSurfaces.Add(AntEyeLens);

			//this is specified in le's model of The Human Eye according to Gullstrand
			if (isAccommodated)
			{
				// Full lens thickness, 4.0 mm accommodated and 3.6 mm relaxed, equal to the sum of
				// the three lens gaps in the exact model.
				lastOpticalPosition += 4;//Again this is specified in gullstrand's accommodated model
			}
			else
			{
				lastOpticalPosition += 3.6;//This is specicified in Gullstrand 1909
			}
			clsCoordinateSystem PostEyeLensCoordSys = new clsCoordinateSystem();
			PostEyeLensCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated == true)
			{
				dbRadiusEye = -5.33;
			}
			else
			{//this specified in gullstrand on page 284
				dbRadiusEye = -6;
			}
			dbKappaEye = 0;

			clsConicSurface PostEyeLens = new clsConicSurface(PostEyeLensCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Post. Lens",
				SurfaceAperture = new clsAperture(4.0),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336, 61.1)

			};
			newSurfaces.Add(PostEyeLens);

			//this distance is specified in LeGrande larger book of Optics v3
			lastOpticalPosition += 17.239458;
			clsCoordinateSystem RetinaEyeLensCoordSys = new clsCoordinateSystem();
			RetinaEyeLensCoordSys.Origin.Z = lastOpticalPosition;
			dbRadiusEye = -13.4;
			dbKappaEye = 0;

			clsConicSurface RetinaEyeLens = new clsConicSurface(RetinaEyeLensCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Retina",
				SurfaceAperture = new clsAperture(13.4),
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336, 61.1)
			};
			newSurfaces.Add(RetinaEyeLens);

			return (newSurfaces);
		}

		//reverse the surfaces in model to get optical image
		private static List<clsOpticalSurface> GetBaseSurfacesReversed(bool isAccommodated)
		{
			List<clsOpticalSurface> thePlainSurfaces = GetBaseSurfaces(isAccommodated);
			int k = thePlainSurfaces.Count;
			clsVector3D theNormVect = new clsVector3D(0, 0, 1);
			List<clsOpticalSurface> newSurfaces = new List<clsOpticalSurface>();
			// Same reversal scheme as the exact model: the posterior lens lands at z = 0 and the
			// retina copy sits one gap in front of it.
			double lastOpticalPosition = thePlainSurfaces[k - 2].CoordSystem.Origin.Z - thePlainSurfaces[k - 1].CoordSystem.Origin.Z;
			for (int i = 0; i < k - 1; i++)
			{
				clsCoordinateSystem curCoordSys = new clsCoordinateSystem();
				curCoordSys.Origin.Z = lastOpticalPosition;
				if (i < k - 2)
				{
					lastOpticalPosition += thePlainSurfaces[k - 1 - i].CoordSystem.Origin.Z - thePlainSurfaces[k - 2 - i].CoordSystem.Origin.Z;
				}
				else
				{
					if (isAccommodated == true)
					{
						// Accommodated near distance for this variant; the relaxed eye again uses
						// a 20 mm step, a dummy plane and an image at infinity.
						lastOpticalPosition += 161.24704;
					}
					else
					{
						lastOpticalPosition += 20;
					}
				}

				if (thePlainSurfaces[k - 1 - i].GetType() == typeof(clsConicSurface))
				{
					double dbRadiusEye = -thePlainSurfaces[k - 1 - i].GetRadius();
					double dbKappaEye = thePlainSurfaces[k - 1 - i].GetConicConstant();

					clsConicSurface copyOfCurrentSurface = new clsConicSurface(curCoordSys, dbRadiusEye, dbKappaEye)
					{
						SurfaceAperture = new clsAperture(thePlainSurfaces[k - 1 - i].SurfaceAperture.SemiDiameter)
					};
					if (i != 0)//set the pre material
					{
						copyOfCurrentSurface.MaterialPre = new clsOpticalMaterial(thePlainSurfaces[k - 1 - i].MaterialPost.RefractiveIndex(standardWavelengths.nd), thePlainSurfaces[k - 1 - i].MaterialPost.AbbeNumber());
					}
					if (i < k - 2)
					{
						copyOfCurrentSurface.MaterialPost = new clsOpticalMaterial(thePlainSurfaces[k - 1 - i].MaterialPre.RefractiveIndex(standardWavelengths.nd), thePlainSurfaces[k - 1 - i].MaterialPre.AbbeNumber());
					}
					else
					{
						copyOfCurrentSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
					}
					copyOfCurrentSurface.Name = thePlainSurfaces[k - 1 - i].Name;
					newSurfaces.Add(copyOfCurrentSurface);
				}
				else
				{
					clsPlaneSurface copyOfCurrentSurface = new clsPlaneSurface(curCoordSys.Origin, theNormVect, surfaceInterfaceType.refractive)
					{
						SurfaceAperture = new clsAperture(5.6477)//this is weird.. because here for a planar interface, we use the entrance pupil's aperture and semi-dia,
						//which has a material set in post index = 1,simulatign a air, so the PGU formual will provide an extra aperture for us. 
					};
					copyOfCurrentSurface.MaterialPre = new clsOpticalMaterial(thePlainSurfaces[k - 1 - i].MaterialPost.RefractiveIndex(standardWavelengths.nd), thePlainSurfaces[k - 1 - i].MaterialPost.AbbeNumber());

					copyOfCurrentSurface.MaterialPost = new clsOpticalMaterial(thePlainSurfaces[k - 1 - i].MaterialPre.RefractiveIndex(standardWavelengths.nd), thePlainSurfaces[k - 1 - i].MaterialPre.AbbeNumber());
					copyOfCurrentSurface.Name = thePlainSurfaces[k - 1 - i].Name;
					newSurfaces.Add(copyOfCurrentSurface);
				}
			}
			//when not accommodated, need to add a dummy surface)

			if (isAccommodated == false)
			{
				clsPlaneSurface dummySurface = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive)
				{
					SurfaceAperture = new clsAperture(0)
				};
				dummySurface.MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost;
				dummySurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
				dummySurface.Name = "Dummy";
				newSurfaces.Add(dummySurface);
				lastOpticalPosition = double.PositiveInfinity;
			}


			// Image plane (need to reset this here)
			clsPlaneSurface planeSurfaceImage = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive)
			{
				SurfaceAperture = new clsAperture(double.PositiveInfinity)
			};
			planeSurfaceImage.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
			newSurfaces.Add(planeSurfaceImage);


			return (newSurfaces);
		}
	}
}
