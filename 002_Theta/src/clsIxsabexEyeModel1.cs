using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// Eye model with a phakic IOL traced as a surface list: object plane, spectacle (paraxial)
	/// surface, anterior and posterior cornea, iris plane (the aperture stop), IOL front, IOL back,
	/// retina. Index 5 is always the IOL front, 6 the IOL back and 7 the retina; the search loops
	/// address surfaces by these indices.
	/// </summary>
	public class clsIxsabexEyeModel1
	{
		#region private vars

		private clsOpticalSystem opticalSystem;
		private clsOpticalSystem2 opticalSystem2;
		private double wavelength;
		private double epd;
		private double objectDistance;
		private double vertexDistance;
		private double cornealThickness;
		private double IrisPlanePosition;
		private double SF;
		private double postCornealRadiusScale; //post corneal radius / anterior (pre) corneal radius
		private int stopSurface;
		private double acd; //anterior chamber depth w.r.t. the anterior corneal apex
		/// <summary>
		/// Set only by the constructor that takes the ACD and the IOL data; the other constructors
		/// leave it at 0.
		/// </summary>
		private double seq; //spherical equivalent of the spectacle correction
		/// <summary>
		/// Set only by the constructor that derives the IOL from the refraction; the other
		/// constructors leave r1, r2 and ct at 0.
		/// </summary>
		private double r1;
		private double r2;
		private double ct;
		// Surface semi-diameters as in clsClarvistaEyeModel1; 0 (the object plane) means no vignetting.
		private static readonly double[] semiDiameters = { 0, 20.0, 6.0, 6.0, 4.0, 3.0, 3.0, 6.0 };

		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="clsIxsabexEyeModel1"/> class
		/// from the post-operative refraction, the corneal powers and a known
		/// phakic IOL, and moves the IOL until the marginal ray focuses on the retina.
		/// </summary>
		/// <param name="sphPost">Post-operative spherical 
		/// correction  in diopters.</param>
		/// <param name="cylPost">Post-operative cylindrical 
		/// correction  in diopters.</param>
		/// <param name="K1Pre">First corneal central meridian 
		/// power, in diopters, pre-operative</param>
		/// <param name="K2Pre">Second corneal central 
		/// meridian, in diopters, pre-operative</param>
		/// <param name="R1IOL">Radius of curvature of first 
		/// surface of phake IOL, in mm.</param>
		/// <param name="R2IOL">Radius of curvature of second 
		/// surface of phake IOL, in mm.</param>
		/// <param name="CTIOL">Central thickness of phake IOL, 
		/// in mm.</param>
		/// <param name="AL">Axial length of eye, in mm.</param>
		public clsIxsabexEyeModel1(double sphPost, double cylPost, double K1Pre, double K2Pre, double R1IOL,
				double R2IOL, double CTIOL, double AL)
		{
			clsStopWatch sw = new clsStopWatch();
			sw.Mark();
			#region initial settings
			wavelength = 0.55; // 550 nm
			epd = 3.5; // eye pupil diameter in mm
			objectDistance = 6000; // 6 meters
			vertexDistance = 12; // 12 mm
			cornealThickness = 0.55; // 0.55 mm
			postCornealRadiusScale = 0.84; // 0.84 ratio
			IrisPlanePosition = 2.97; // 2.97 mm from back of cornea
			SF = 1.5; // distance from iris plane to front surface of iol, in mm
			#endregion
			// get spherical equivalent and average of two corneal powers
			double xc = sphPost + 0.5 * cylPost;
			// Mean keratometry, e.g. K1 = 43 D and K2 = 45 D give s = 44 D; s must be nonzero
			// because it divides the corneal radius below.
			double s = 0.5 * (K1Pre + K2Pre);
			// and the surface normal vector pointing toward the scene in 3D space
			clsVector3D surfaceNormal = new clsVector3D(0, 0, 1);
			// now create optical surfaces
			List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();
			// create plane surface at object position
			sw.Mark();
			// The object lies 6 m in front of the corneal apex, so the z origin is the anterior
			// corneal apex and z grows toward the retina.
			double z = -objectDistance;
			clsPlaneSurface planeSurface = new clsPlaneSurface(new clsPoint3D(0, 0, z), surfaceNormal, surfaceInterfaceType.refractive);
			sw.Mark();
			planeSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(planeSurface);
			// create paraxial surface at vertex
			sw.Mark();
			z = -vertexDistance;
			// The spectacle power is passed in 1/mm, so diopters are scaled by 0.001, e.g. -4 D
			// becomes -0.004.
			clsParaxialSurface paraxialSurface = new clsParaxialSurface(0.001 * xc, new clsPoint3D(0, 0, z),
				surfaceNormal, surfaceInterfaceType.refractive);
			// Each surface takes as its incoming medium the outgoing medium of the surface before
			// it, so surfaces must be added in axial order.
			paraxialSurface.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from object
			paraxialSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(paraxialSurface);
			// create first 'real' surface, the front of the cornea
			sw.Mark();
			z = 0;
			clsCoordinateSystem cs = new clsCoordinateSystem();
			cs.Origin.Z = z;
			// Radius in mm from keratometric power with the 337.5 convention, e.g. 44 D gives
			// 337.5 / 44 = 7.67 mm.
			double r = 337.5 / s;
			// The same conic constant is reused for the posterior cornea; K is reset to 0 before
			// the IOL surfaces.
			double K = -0.26;
			clsConicSurface conicSurf = new clsConicSurface(cs, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the back of the cornea
			sw.Mark();
			z += cornealThickness;
			clsCoordinateSystem cs2 = new clsCoordinateSystem();
			cs2.Origin.Z = z;
			// Posterior corneal radius is a fixed fraction of the anterior one, e.g. 7.67 * 0.84 =
			// 6.44 mm.
			r *= postCornealRadiusScale;
			conicSurf = new clsConicSurface(cs2, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create plane surface simulating iris plane
			sw.Mark();
			z += IrisPlanePosition;
			clsPlaneSurface planeSurface2 = new clsPlaneSurface(new clsPoint3D(0, 0, z), 
				new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
			planeSurface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			planeSurface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(planeSurface2);
			// The stop is the iris plane, the surface just added; the entrance pupil aperture
			// refers to this index.
			stopSurface = surfaces.Count - 1;
			// create first 'real' surface, the *front* of the phake IOL
			sw.Mark();
			z += SF;
			clsCoordinateSystem cs3 = new clsCoordinateSystem();
			cs3.Origin.Z = z;
			r = R1IOL;
			K = 0;
			conicSurf = new clsConicSurface(cs3, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			// IOL material given directly by index 1.55 and Abbe number 37.
			conicSurf.MaterialPost = new clsOpticalMaterial(1.55, 37);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the *back* of the phake IOL
			sw.Mark();
			z += CTIOL;
			clsCoordinateSystem cs4 = new clsCoordinateSystem();
			cs4.Origin.Z = z;
			r = R2IOL;
			K = 0;
			conicSurf = new clsConicSurface(cs4, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create last 'real' surface, the *retina*
			sw.Mark();
			// Places the retina at AL from the corneal apex: everything already stacked after the
			// apex is subtracted from AL.
			z += AL - cornealThickness - IrisPlanePosition - SF - CTIOL;
			clsCoordinateSystem cs5 = new clsCoordinateSystem();
			cs5.Origin.Z = z;
			// Retina modeled as a sphere of fixed -13.4 mm radius.
			r = -13.4;
			K = 0;
			conicSurf = new clsConicSurface(cs5, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			sw.Mark();
			for (int i = 0; i < surfaces.Count; i++)
				surfaces[i].SurfaceAperture = new clsAperture(semiDiameters[i]);
			clsFieldGroup fg = new clsFieldGroup(FieldType.ObjectAngle);
			fg.Fields.Add(new clsPoint2D(0, 0));
			clsWavelengthGroup wg = new clsWavelengthGroup(wavelength);
			clsAperture aperture = new clsAperture(0.5 * epd);
			// Entrance pupil radius is half of the 3.5 mm eye pupil diameter, i.e. 1.75 mm.
			clsApertureStop astop = new clsApertureStop(aperture, stopSurface, ApertureStopType.EntrancePupil);
			#region using ray tracer
			// Fixed at 0, so the clsOpticalSystem2 branch is the one that runs.
			int useIRT = 0;
			clsStopWatch sw2 = new clsStopWatch();
			sw2.Mark();
			if (useIRT != 0)
			{
				opticalSystem = new clsOpticalSystem(surfaces, fg, wg, astop);
				opticalSystem.UpdateOpticalSystem();
				// first, trace a marginal ray from the edge of the aperture
				clsRay ray = opticalSystem.GetRay(0, 0, 0, 0.707, 0.001 * wavelength);
				clsRaytrace raytrace2 = new clsRaytrace(ray, opticalSystem.Surfaces);
				raytrace2.Trace();
				double airGap = opticalSystem.GetThickness(4, 5);
				double airGap2 = opticalSystem.GetThickness(6, 7);
				// check to see if the marginal focus is on the retina
				double dzprev = raytrace2.Rayz[surfaces.Count - 1].yo;
				double dznow = Math.Abs(dzprev);
				double deltaz = 0.1;
				int iter = 0, iterlim = 1000;
				// then, change the separation between the IOL and the cornea until 
				// the marginal focus is as close to 0 as possible
				if (dzprev < 0)
					deltaz *= -1;
				// The loop stops once the ray height at the retina is within 1e-6 mm or after 1000
				// steps; reaching the limit leaves the last position without any error raised.
				while (dznow > 1e-6 && iter < iterlim)
				{
					clsCoordinateSystem cs6 = new clsCoordinateSystem();
					cs6.Origin.Z = opticalSystem.Surfaces[5].CoordSystem.Origin.Z + deltaz;
					r = R1IOL;
					K = 0;
					conicSurf = new clsConicSurface(cs6, r, K);
					conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
					conicSurf.MaterialPost = new clsOpticalMaterial(1.55, 37);
					// Surfaces are rebuilt and replaced in place so indices 5, 6 and 7 keep their
					// meaning across iterations.
					surfaces.RemoveAt(5);
					surfaces.Insert(5, conicSurf);
					clsCoordinateSystem cs7 = new clsCoordinateSystem();
					cs7.Origin.Z = opticalSystem.Surfaces[6].CoordSystem.Origin.Z + deltaz;
					r = R2IOL;
					K = 0;
					conicSurf = new clsConicSurface(cs7, r, K);
					conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
					conicSurf.MaterialPost = surfaces[6].MaterialPost;
					surfaces.RemoveAt(6);
					surfaces.Insert(6, conicSurf);
					z = AL - cornealThickness - IrisPlanePosition - 
						opticalSystem.GetThickness(4, 5) - CTIOL;
					clsCoordinateSystem cs8 = new clsCoordinateSystem();
					cs8.Origin.Z = opticalSystem.Surfaces[6].CoordSystem.Origin.Z + z;
					r = -13.4;
					K = 0;
					conicSurf = new clsConicSurface(cs8, r, K);
					conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
					conicSurf.MaterialPost = surfaces[7].MaterialPost;
					surfaces.RemoveAt(7);
					surfaces.Insert(7, conicSurf);
					opticalSystem = new clsOpticalSystem(surfaces, fg, wg, astop);
					opticalSystem.UpdateOpticalSystem();
					opticalSystem.GetThickness(4, 5);
					opticalSystem.GetThickness(6, 7);
					raytrace2 = new clsRaytrace(ray, opticalSystem.Surfaces);
					raytrace2.Trace();
					double dznew = raytrace2.Rayz[surfaces.Count - 1].yo;
					// shrink and reverse the step when the focus crosses the retina,
					// reverse it when the error grows
					if (dznew / dzprev < 0)
						deltaz *= -0.1;
					else if (Math.Abs(dznew) > Math.Abs(dzprev))
						deltaz *= -1;
					dznow = Math.Abs(dznew);
					dzprev = dznew;
					iter++;
				}
				this.acd = opticalSystem.GetThickness(2, 5);
			}
			#endregion
			else
			{
				sw2.Mark();
				opticalSystem2 = new clsOpticalSystem2(surfaces, fg, wg, astop);
				sw2.Mark();
				strctRay2[] ray2 = new strctRay2[1];
				ray2[0] = opticalSystem2.GetRay(0, 0, 0, 0.707, 0);
				opticalSystem2.Trace(ray2);
				sw2.Mark();
				double airGap = opticalSystem2.GetThickness(4, 5);
				double airGap2 = opticalSystem2.GetThickness(6, 7);
				// Ray height at the retina: zero means the marginal ray focuses on the retina, and
				// its sign tells which side of it the focus lies on.
				double dzprev = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
				double dznow = Math.Abs(dzprev);
				double deltaz = 0.1;
				int iter = 0, iterlim = 1000;
				// then, change the separation between the iris plane and the IOL until 
				// the marginal focus is as close to 0 as possible
				if (dzprev < 0)
					deltaz *= -1;
				sw2.Mark();
				while (dznow > 1e-6 && iter < iterlim)
				{
					// Moving the IOL changes the iris-to-IOL gap (thickness after surface 4); the
					// vitreous gap is recomputed next so the retina stays at AL.
					opticalSystem2.SetThickness(4, opticalSystem2.GetThickness(4, 5) + deltaz);
					sw2.Mark();
					z = AL - cornealThickness - IrisPlanePosition -
						opticalSystem2.GetThickness(4, 5) - CTIOL;
					opticalSystem2.SetThickness(6, z);
					sw2.Mark();
					opticalSystem2.GetThickness(4, 5);
					opticalSystem2.GetThickness(6, 7);
					sw2.Mark();
					opticalSystem2.Trace(ray2);
					sw2.Mark();
					double dznew = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
					// shrink and reverse the step when the focus crosses the retina,
					// reverse it when the error grows
					if (dznew / dzprev < 0)
						deltaz *= -0.1;
					else if (Math.Abs(dznew) > Math.Abs(dzprev))
						deltaz *= -1;
					dznow = Math.Abs(dznew);
					dzprev = dznew;
					iter++;
					sw2.Mark();
				}
				// Reported ACD runs from the anterior corneal apex (surface 2) to the IOL front
				// (surface 5).
				acd = opticalSystem2.GetThickness(2, 5);
			}
			sw2.Mark();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="clsIxsabexEyeModel1"/> class
		/// from a known anterior chamber depth, the corneal powers and a known
		/// phakic IOL, and finds the spectacle power that focuses the marginal
		/// ray on the retina.
		/// </summary>
		/// <param name="ACD">Anterior chamber depth, in mm from the 
		/// virgin cornea apex.</param>
		/// <param name="K1Pre">First corneal central meridian 
		/// power, in diopters, pre-operative</param>
		/// <param name="K2Pre">Second corneal central 
		/// meridian, in diopters, pre-operative</param>
		/// <param name="R1IOL">Radius of curvature of first 
		/// surface of phake IOL, in mm.</param>
		/// <param name="R2IOL">Radius of curvature of second 
		/// surface of phake IOL, in mm.</param>
		/// <param name="CTIOL">Central thickness of phake IOL, 
		/// in mm.</param>
		/// <param name="AL">Axial length of eye, in mm.</param>
		public clsIxsabexEyeModel1(double ACD, double K1Pre, double K2Pre, double R1IOL, double 
			R2IOL, double CTIOL, double AL)
		{
			#region initial settings
			wavelength = 0.55; // 550 nm
			epd = 3.5; // eye pupil diameter in mm
			objectDistance = 6000; // 6 meters
			vertexDistance = 12; // 12 mm
			cornealThickness = 0.55; // 0.55 mm
			postCornealRadiusScale = 0.84; // 0.84 ratio
			IrisPlanePosition = 2.97; // 2.97 mm from back of cornea
			// IOL front sits at ACD from the corneal apex, so the aqueous gap behind the iris
			// plane is ACD minus corneal thickness minus 2.97 mm; e.g. ACD 5.0 gives SF = 1.48 mm.
			SF = ACD - IrisPlanePosition - cornealThickness;
			acd = ACD;
			#endregion
			// get average of two corneal powers
			double s = 0.5 * (K1Pre + K2Pre);
			// and the surface normal vector pointing toward the scene in 3D space
			clsVector3D surfaceNormal = new clsVector3D(0, 0, 1);
			// now create optical surfaces
			List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();
			// create plane surface at object position
			double z = -objectDistance;
			clsPlaneSurface planeSurface = new clsPlaneSurface(new clsPoint3D(0, 0, z), surfaceNormal, surfaceInterfaceType.refractive);
			planeSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(planeSurface);
			// create paraxial surface at vertex
			z = -vertexDistance;
			// Spectacle power starts at 0 D and is the unknown solved for by the loop.
			clsParaxialSurface paraxialSurface = new clsParaxialSurface(0, new clsPoint3D(0, 0, z),
				surfaceNormal, surfaceInterfaceType.refractive);
			paraxialSurface.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from object
			paraxialSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(paraxialSurface);
			// create first 'real' surface, the front of the cornea
			z = 0;
			clsCoordinateSystem cs = new clsCoordinateSystem();
			cs.Origin.Z = z;
			double r = 337.5 / s;
			double K = -0.26;
			clsConicSurface conicSurf = new clsConicSurface(cs, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the back of the cornea
			z += cornealThickness;
			clsCoordinateSystem cs2 = new clsCoordinateSystem();
			cs2.Origin.Z = z;
			r *= postCornealRadiusScale;
			conicSurf = new clsConicSurface(cs2, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create plane surface simulating iris plane
			z += IrisPlanePosition;
			clsPlaneSurface planeSurface2 = new clsPlaneSurface(new clsPoint3D(0, 0, z),
				new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
			planeSurface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			planeSurface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(planeSurface2);
			stopSurface = surfaces.Count - 1;
			// create first 'real' surface, the *front* of the phake IOL
			z += SF;
			clsCoordinateSystem cs3 = new clsCoordinateSystem();
			cs3.Origin.Z = z;
			r = R1IOL;
			K = 0;
			conicSurf = new clsConicSurface(cs3, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(1.55, 37);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the *back* of the phake IOL
			z += CTIOL;
			clsCoordinateSystem cs4 = new clsCoordinateSystem();
			cs4.Origin.Z = z;
			r = R2IOL;
			K = 0;
			conicSurf = new clsConicSurface(cs4, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create last 'real' surface, the *retina*
			z += AL - cornealThickness - IrisPlanePosition - SF - CTIOL;
			clsCoordinateSystem cs5 = new clsCoordinateSystem();
			cs5.Origin.Z = z;
			r = -13.4;
			K = 0;
			conicSurf = new clsConicSurface(cs5, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			for (int i = 0; i < surfaces.Count; i++)
				surfaces[i].SurfaceAperture = new clsAperture(semiDiameters[i]);
			clsFieldGroup fg = new clsFieldGroup(FieldType.ObjectAngle);
			fg.Fields.Add(new clsPoint2D(0, 0));
			clsWavelengthGroup wg = new clsWavelengthGroup(wavelength);
			clsAperture aperture = new clsAperture(0.5 * epd);
			clsApertureStop astop = new clsApertureStop(aperture, stopSurface, ApertureStopType.EntrancePupil);
			#region using ray tracer
			opticalSystem2 = new clsOpticalSystem2(surfaces, fg, wg, astop);
			// first, trace a marginal ray from the edge of the aperture
			strctRay2[] ray2 = new strctRay2[1];
			ray2[0] = opticalSystem2.GetRay(0, 0, 0, 0.707, 0);
			opticalSystem2.Trace(ray2);
			// check to see if the marginal focus is on the retina
			double dzprev = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
			double dznow = Math.Abs(dzprev);
			double deltaz = 0.1;
			int iter = 0, iterlim = 1000;
			// then, change the spectacle power until
			// the marginal focus is as close to 0 as possible
			if (dzprev < 0)
				deltaz *= -1;
			while (dznow > 1e-6 && iter < iterlim) {
				// Here the step acts on the spectacle power in 1/mm, so the initial 0.1 step
				// equals 100 D and is shrunk by the bracketing.
				double power = opticalSystem2.GetPower(1);
				opticalSystem2.SetPower(1, power + deltaz);
				opticalSystem2.Trace(ray2);
				double dznew = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
				// shrink and reverse the step when the focus crosses the retina,
				// reverse it when the error grows
				if (dznew / dzprev < 0)
					deltaz *= -0.1;
				else if (Math.Abs(dznew) > Math.Abs(dzprev))
					deltaz *= -1;
				dznow = Math.Abs(dznew);
				dzprev = dznew;
				iter++;
			}
			// Converts the solved paraxial power from 1/mm back to diopters.
			this.seq = 1000 * ((clsParaxialSurface) opticalSystem2.Surfaces[1]).Power;
			#endregion
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="clsIxsabexEyeModel1"/> class
		/// from the post-operative refraction, the anterior chamber depth and the
		/// corneal powers. The IOL power follows from the Holladay I calculation,
		/// the IOL radii and thickness from fitted polynomials, and the anterior
		/// radius is then adjusted until the marginal ray focuses on the retina.
		/// </summary>
		/// <param name="sphPost">Post-operative spherical 
		/// correction  in diopters.</param>
		/// <param name="cylPost">Post-operative cylindrical  
		/// correction  in diopters.</param>
		/// <param name="ACD">Anterior chamber depth, in mm 
		/// from the virgin cornea apex.</param>
		/// <param name="K1Pre">First corneal central meridian 
		/// power, in diopters, pre-operative</param>
		/// <param name="K2Pre">Second corneal central 
		/// meridian, in diopters, pre-operative</param>
		/// <param name="AL">Axial length of eye, in mm.</param>
		public clsIxsabexEyeModel1(double sphPost, double cylPost, double ACD, double K1Pre, double 
			K2Pre, double AL) {
			#region initial settings
			wavelength = 0.55; // 550 nm
			epd = 3.5; // eye pupil diameter in mm
			objectDistance = 6000; // 6 meters
			vertexDistance = 12; // 12 mm
			cornealThickness = 0.55; // 0.55 mm
			postCornealRadiusScale = 0.84; // 0.84 ratio
			IrisPlanePosition = 2.97; // 2.97 mm from back of cornea
			SF = ACD - IrisPlanePosition - cornealThickness;
			acd = ACD;
			#endregion
			// get spherical equivalent and average of two corneal powers
			double xc = sphPost + 0.5*cylPost;
			double s = 0.5 * (K1Pre + K2Pre);
			clsIOLPower pow = new clsIOLPower();
			//  Holladay I IOL refractive power calculation
			pow.CalculateHolladayI_IOLPower(s, AL, SF, xc);
			double iolPower = pow.IOLPower;
			// fitted temporary polynomial for radii calculation
			double ir1 = -0.006 * iolPower * iolPower + 0.3168 * iolPower - 4.694;
			double ir2 = 0.1544 * iolPower * iolPower - 8.0845 * iolPower +
				119.12;
			double r2 = ir2 / ir1;
			// fitted polynomial for phake IOL center thickness
			double ct = 2.0E-2 * iolPower + 2.5E-1;
			// and the surface normal vector pointing toward the scene in 3D space
			clsVector3D surfaceNormal = new clsVector3D(0, 0, 1);
			// now create optical surfaces
			List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();
			// create plane surface at object position
			double z = -objectDistance;
			clsPlaneSurface planeSurface = new clsPlaneSurface(new clsPoint3D(0, 0, z), surfaceNormal, surfaceInterfaceType.refractive);
			planeSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(planeSurface);
			// create paraxial surface at vertex
			z = -vertexDistance;
			clsParaxialSurface paraxialSurface = new clsParaxialSurface(0.001 * xc, new clsPoint3D(0, 0, z),
				surfaceNormal, surfaceInterfaceType.refractive);
			paraxialSurface.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from object
			paraxialSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
			surfaces.Add(paraxialSurface);
			// create first 'real' surface, the front of the cornea
			z = 0;
			clsCoordinateSystem cs = new clsCoordinateSystem();
			cs.Origin.Z = z;
			double r = 337.5 / s;
			double K = -0.26;
			clsConicSurface conicSurf = new clsConicSurface(cs, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the back of the cornea
			z += cornealThickness;
			clsCoordinateSystem cs2 = new clsCoordinateSystem();
			cs2.Origin.Z = z;
			r *= postCornealRadiusScale;
			conicSurf = new clsConicSurface(cs2, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create plane surface simulating iris plane
			z += IrisPlanePosition;
			clsPlaneSurface planeSurface2 = new clsPlaneSurface(new clsPoint3D(0, 0, z),
				new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
			planeSurface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			planeSurface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
			surfaces.Add(planeSurface2);
			stopSurface = surfaces.Count - 1;
			// create first 'real' surface, the *front* of the phake IOL
			z += SF;
			clsCoordinateSystem cs3 = new clsCoordinateSystem();
			cs3.Origin.Z = z;
			// The front surface starts at ir2 and the loop refines it; the back radius r2 stays
			// fixed.
			r = ir2;
			K = 0;
			conicSurf = new clsConicSurface(cs3, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(1.55, 37);
			surfaces.Add(conicSurf);
			// create second 'real' surface, the *back* of the phake IOL
			z += ct;
			clsCoordinateSystem cs4 = new clsCoordinateSystem();
			cs4.Origin.Z = z;
			r = r2;
			K = 0;
			conicSurf = new clsConicSurface(cs4, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			// create last 'real' surface, the *retina*
			z += AL - cornealThickness - IrisPlanePosition - SF - ct;
			clsCoordinateSystem cs5 = new clsCoordinateSystem();
			cs5.Origin.Z = z;
			r = -13.4;
			K = 0;
			conicSurf = new clsConicSurface(cs5, r, K);
			conicSurf.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost; //should be from previous surfaces
			conicSurf.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
			surfaces.Add(conicSurf);
			for (int i = 0; i < surfaces.Count; i++)
				surfaces[i].SurfaceAperture = new clsAperture(semiDiameters[i]);
			clsFieldGroup fg = new clsFieldGroup(FieldType.ObjectAngle);
			fg.Fields.Add(new clsPoint2D(0, 0));
			clsWavelengthGroup wg = new clsWavelengthGroup(wavelength);
			clsAperture aperture = new clsAperture(0.5 * epd);
			clsApertureStop astop = new clsApertureStop(aperture, stopSurface, ApertureStopType.EntrancePupil);
			#region using ray tracer
			opticalSystem2 = new clsOpticalSystem2(surfaces, fg, wg, astop);
			strctRay2[] ray2 = new strctRay2[1];
			ray2[0] = opticalSystem2.GetRay(0, 0, 0, 0.707, 0);
			opticalSystem2.Trace(ray2);
			// check to see if the marginal focus is on the retina
			double dzprev = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
			double dznow = Math.Abs(dzprev);
			double deltaz = 0.1;
			int iter = 0, iterlim = 1000;
			// then, change the radius of the IOL front surface until
			// the marginal focus is as close to 0 as possible
			if (dzprev < 0)
				deltaz *= -1;
			// This search uses a tighter 1e-8 mm tolerance than the other two constructors.
			while (dznow > 1e-8 && iter < iterlim) {
				r = opticalSystem2.Surfaces[5].GetRadius();
				// The front radius moves in 0.1 mm steps at first, refined by the bracketing
				// below.
				opticalSystem2.SetRadius(5, r + deltaz);
				opticalSystem2.Trace(ray2);
				double dznew = opticalSystem2.Raytrace[0, surfaces.Count - 1].yo;
				// shrink and reverse the step when the focus crosses the retina,
				// reverse it when the error grows
				if (dznew / dzprev < 0)
					deltaz *= -0.1;
				else if (Math.Abs(dznew) > Math.Abs(dzprev))
					deltaz *= -1;
				dznow = Math.Abs(dznew);
				dzprev = dznew;
				iter++;
			}
			this.r1 = opticalSystem2.Surfaces[5].GetRadius();
			this.r2 = r2;
			this.ct = ct;
			#endregion
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets the refractive optical system.
		/// </summary>
		/// <value>The optical system.</value>
		public clsOpticalSystem2 OpticalSystem2
		{
			get { return opticalSystem2; }
		}

		/// <summary>
		/// Anterior chamber depth.
		/// </summary>
		/// <value>The cornea to lens distance, in mm.</value>
		public double ACD
		{
			get { return this.acd; }
		}

		/// <summary>
		/// Spherical equivalent.
		/// Only set by the constructor taking the ACD and the IOL data.
		/// </summary>
		/// <value>The spherical equivalent, in diopters.</value>
		public double SEQ
		{
			get { return this.seq; }
		}

		/// <summary>
		/// Gets the phake IOL anterior radius of curvature.
		/// </summary>
		/// <value>The anterior radius value, in mm.</value>
		public double R1
		{
			get { return this.r1; }
		}

		/// <summary>
		/// Gets the phake IOL posterior radius of curvature.
		/// </summary>
		/// <value>The posterior radius value, in mm.</value>
		public double R2
		{
			get { return this.r2; }
		}

		/// <summary>
		/// Gets the phake IOL center thicnkess.
		/// </summary>
		/// <value>The central thickness value, in mm.</value>
		public double CT
		{
			get { return this.ct; }
		}
		#endregion
	}
}
