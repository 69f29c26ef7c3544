using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// Builds the Gullstrand schematic eye from explicit vertex positions and radii, as a forward
	/// trace from object space to retina or as a reversed trace from retina outward.
	/// </summary>
	public class clsGullstrandExactEyeModel
	{
		public clsGullstrandExactEyeModel()
		{

	}

		/// <summary>
		/// Relaxed eye, forward trace.
		/// </summary>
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
			// Forward and reversed systems differ in field type, field count and stop index, so
			// the two branches are kept separate.
			if (!isReversed)
			{
				//No accommodation, forward trace
				List<clsOpticalSurface> theBasicSurfaces = GetBaseSurfaces(isAccommodated);
				//put stop at iris

				// Create a filed
				clsFieldGroup testFieldGroup1 = new clsFieldGroup(FieldType.ObjectAngle);
				// One on-axis field at zero angle; the object plane sits at negative infinity, so
				// the field is given as an angle.
				testFieldGroup1.Fields.Add(new clsPoint2D(0.0, 0.0));
				testFieldGroup1.Weights.Add(1.0);

				// //create a wavelength
				clsWavelengthGroup testWaveLengthGroup1 = new clsWavelengthGroup(standardWavelengths.nd);
				// Index 3 is the iris in the forward list: object plane 0, anterior cornea 1,
				// posterior cornea 2, iris 3. Inserting a surface before the iris requires
				// changing this.
				int intIrisIndex = 3;
				clsApertureStop testStop = new clsApertureStop(new clsAperture(1.5), intIrisIndex, ApertureStopType.EntrancePupil);
				clsOpticalSystem2 newGullstrand = new clsOpticalSystem2(theBasicSurfaces, testFieldGroup1, testWaveLengthGroup1, testStop);
				return newGullstrand;
			}
			else
			{
				// The reversed list starts at the retina, so the object is at a finite distance
				// and the fields are heights.
				List<clsOpticalSurface> theBasicSurfacesRev = GetBaseSurfacesReversed(isAccommodated);
				//put stop at iris
				// Create a filed
				clsFieldGroup testFieldGroup2 = new clsFieldGroup(FieldType.ObjectHeight);
				testFieldGroup2.Fields.Add(new clsPoint2D(0.0, 0.0));
				testFieldGroup2.Weights.Add(1.0);
				// Second field at 5 mm height, so off-axis imaging from the retina side is traced
				// as well as the axis.
				testFieldGroup2.Fields.Add(new clsPoint2D(0.0, 5.0));
				testFieldGroup2.Weights.Add(1.0);

				// //create a wavelength
				clsWavelengthGroup testWaveLengthGroup2 = new clsWavelengthGroup(standardWavelengths.nd);
				// In the reversed list the iris is at index 5 with the retina as index 0, so any
				// change in surface count behind the iris moves it.
				int intRevIrisIndex = 5;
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
			// The object plane sits at negative infinity, so only the z of the first surface is
			// infinite; every later z is built up from zero by adding thicknesses.
			double lastOpticalPosition = double.NegativeInfinity;

			// Object plane
			clsPlaneSurface firstSurface = new clsPlaneSurface(new clsPoint3D(0, 0, lastOpticalPosition), theNormVect, surfaceInterfaceType.refractive);
			// Zero aperture on the object plane; ray limits come from the stop instead.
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
				MaterialPre = newSurfaces[newSurfaces.Count -1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.336, 61.3)
			};
			newSurfaces.Add(PostCornea);
			//Note, the depth of the eye with and with out accomodation is kept consistent through the rest of the surfaces. 
			if (isAccommodated)
			{
				// Both branches put the iris 3.1 mm from the posterior cornea when relaxed and 2.7
				// mm when accommodated, so the total depth to the retina stays matched by the
				// later spacings.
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
			// The iris is a plane with equal index on both sides, so it limits aperture without
			// bending rays.
			newSurfaces.Add(theIris);

			//setup the lens, in the respective order, to define the curvature and hence set the power properly
			lastOpticalPosition += 0.0;//put the lens right after the stop, note, stop is not directly defined in our model, however, the aperture set by the stop is defined as the aperture of the respective lens
			clsCoordinateSystem AntEyeLensCoordSys = new clsCoordinateSystem();
			AntEyeLensCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated == true)
			{
				dbRadiusEye = 5.333;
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
				MaterialPost = new clsOpticalMaterial(1.386, 51.9)
			};
			newSurfaces.Add(AntEyeLens);

			// Lens stack spacing, accommodated versus relaxed: 0.6725 + 2.655 + 0.6725 = 4.0 mm
			// against 0.546 + 2.419 + 0.635 = 3.6 mm, which matches the full lens thicknesses in
			// the LeGrand variant.
			if (isAccommodated)
			{
				lastOpticalPosition += 0.6725;//Again this is specified in gullstrand's accommodated model
			}
			else
			{
				lastOpticalPosition += 0.54600;//This is specicified in Gullstrand 1909
			}
			clsCoordinateSystem AntEyeCoreCoordSys = new clsCoordinateSystem();
			AntEyeCoreCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated)
			{
				dbRadiusEye = 2.655;
			}
			else
			{
				dbRadiusEye = 7.911;
			}
			dbKappaEye = 0;

			// Core surfaces carry the higher core index 1.406 between cortex layers of 1.386,
			// giving the nested lens of this model.
			clsConicSurface AntEyeCore = new clsConicSurface(AntEyeCoreCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Ant. Core",
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.406, 51.9)
			};
			if (isAccommodated == true)
			{
				AntEyeCore.SurfaceAperture = new clsAperture(2.3);
			}
			else
			{
				AntEyeCore.SurfaceAperture = new clsAperture(3);
			}
			newSurfaces.Add(AntEyeCore);

			

			//Post lens radius and distance
			if (isAccommodated)
			{
				lastOpticalPosition += 2.655;//Again this is a page 284
			}
			else
			{
				lastOpticalPosition += 2.419;//This is specicified in Gullstrand 1909
			}

			clsCoordinateSystem PostEyeCoreCoordSys = new clsCoordinateSystem();
			PostEyeCoreCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated)
			{
				// Negative radii mark surfaces whose centre of curvature lies toward the object
				// side, which is the sign convention the reversal below flips.
				dbRadiusEye = -2.655;
			}
			else
			{
				dbRadiusEye = -5.76;
			}
			dbKappaEye = 0;

			clsConicSurface PostEyeCore = new clsConicSurface(PostEyeCoreCoordSys, dbRadiusEye, dbKappaEye)
			{
				Name = "Post. Core",
				MaterialPre = newSurfaces[newSurfaces.Count - 1].MaterialPost,
				MaterialPost = new clsOpticalMaterial(1.386, 51.9)
			};
			if (isAccommodated == true)
			{
				PostEyeCore.SurfaceAperture = new clsAperture(2.3);
			}
			else
			{
				PostEyeCore.SurfaceAperture = new clsAperture(3);
			}
			newSurfaces.Add(PostEyeCore);

			if (isAccommodated)
			{
				lastOpticalPosition += 0.6725;//Again this is a page 284
			}
			else
			{
				lastOpticalPosition += 0.635;//This is specicified in Gullstrand 1909
			}

			clsCoordinateSystem PostEyeLensCoordSys = new clsCoordinateSystem();
			PostEyeLensCoordSys.Origin.Z = lastOpticalPosition;
			if (isAccommodated == true)
			{
				dbRadiusEye = -5.333;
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


			// Distance from the posterior lens to the retina; together with the steps above, it
			// fixes where the retina vertex lies for the relaxed and accommodated forms.
			lastOpticalPosition += 17.1854;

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
			// Reverses the forward list by walking it from the retina back to the anterior cornea,
			// dropping the object plane, negating each radius and swapping the media on either
			// side.
			List<clsOpticalSurface> thePlainSurfaces = GetBaseSurfaces(isAccommodated);
			int k = thePlainSurfaces.Count;
			clsVector3D theNormVect = new clsVector3D(0, 0, 1);
			List<clsOpticalSurface> newSurfaces = new List<clsOpticalSurface>();
			// Starts at minus the posterior-lens-to-retina gap, so the retina copy sits at a
			// negative z and the posterior-lens copy lands at z = 0.
			double lastOpticalPosition = thePlainSurfaces[k-2].CoordSystem.Origin.Z - thePlainSurfaces[k - 1].CoordSystem.Origin.Z;
			for (int i = 0; i < k-1; i++)
			{
				clsCoordinateSystem curCoordSys = new clsCoordinateSystem();
				curCoordSys.Origin.Z = lastOpticalPosition;
				// Every step but the last reuses a forward gap in reverse order. The last step,
				// after the anterior cornea, has no forward gap and uses a fixed distance to the
				// next plane instead.
				if (i < k - 2)
				{
					lastOpticalPosition += thePlainSurfaces[k-1-i].CoordSystem.Origin.Z - thePlainSurfaces[k-2-i].CoordSystem.Origin.Z;
				}
				else
				{
					if (isAccommodated == true)
					{
						lastOpticalPosition += 91.996164;
					}
					else
					{
						lastOpticalPosition += 20;
					}
				}

				if (thePlainSurfaces[k - 1 - i].GetType() == typeof(clsConicSurface))
				{
					// Radius sign flips because the trace now runs the opposite way along z; the
					// conic constant is independent of direction and is copied as is.
					double dbRadiusEye = -thePlainSurfaces[k - 1 - i].GetRadius();
					double dbKappaEye = thePlainSurfaces[k - 1 - i].GetConicConstant();

					clsConicSurface copyOfCurrentSurface = new clsConicSurface(curCoordSys, dbRadiusEye, dbKappaEye)
					{
						SurfaceAperture = new clsAperture(thePlainSurfaces[k - 1 - i].SurfaceAperture.SemiDiameter)
					};
					// The first reversed surface, the retina, gets no pre material, since rays
					// start inside the eye on it.
					if (i != 0)//set the pre material
					{
						copyOfCurrentSurface.MaterialPre = new clsOpticalMaterial(thePlainSurfaces[k - 1 - i].MaterialPost.RefractiveIndex(standardWavelengths.nd), thePlainSurfaces[k - 1 - i].MaterialPost.AbbeNumber());
					}
					// The last conic copy, the anterior cornea, exits into air because the forward
					// object plane is not copied.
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
					// The reversed iris plane gets a fixed aperture rather than the forward value.
					clsPlaneSurface copyOfCurrentSurface = new clsPlaneSurface(curCoordSys.Origin, theNormVect, surfaceInterfaceType.refractive)
					{
						SurfaceAperture = new clsAperture(5.6477)//this is weird.. because here for a planar interface, we use the entrance pupil's aperture and semi-dia,
						//which has a material set in post index = 1,simulatign a air, so the PGU formual will provide an extra aperture for us. 
					};
					// Both media are swapped for the plane too; they are equal at the iris, so it
					// still does not refract.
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
