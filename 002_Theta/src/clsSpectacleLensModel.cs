using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Theta
{
    public class clsSpectacleLensModel
    {
        public clsSpectacleLensModel()
        {
        }

        /// <summary>
        /// Builds a spectacle lens, an aperture stop plane and a spherical far-point surface
        /// centred on the eye's rotation. backVertexPower is in diopters and distances are in mm;
        /// t_meters is their sum in metres.
        /// </summary>
        public static clsOpticalSystem2 GetSystem(double backVertexPower, double vertexDistance_mm, double centerOfRotation_mm)
        {
            // Calculate effective distance between first and second surfaces, in meters
            double t_meters = 0.001 * (vertexDistance_mm + centerOfRotation_mm);

            // Define lens material for the spectacle lens
            clsOpticalMaterial spectacleLensMaterial = new clsOpticalMaterial(OpticalMaterialName.CR39);

            // Calculate the refractive index at wavelength 550nm
            double nd = spectacleLensMaterial.RefractiveIndex(0.00055);

            // Calculate the geometry of the front surface of the spectacle lens based on
            // a given vertex distance, back vertex power, and a simple effective thickness
            double[] roots = clsMath.QuadraticRoots(nd + 2, -(2.0/t_meters * (nd * nd - 1.0) + backVertexPower*(nd+2)),
                nd*Math.Pow(backVertexPower+(nd-1.0)/t_meters,2));

            double radius_lensSurface1 = 1000.0*(nd-1.0) / Math.Min(roots[0], roots[1]);

            // Calculate the radius of curvature of the back surface of the spectacle lens
            double radius_lensSurface2 = Double.PositiveInfinity;
            if (radius_lensSurface1 != 0.0)
            {
                // Back power = BVP-free split: the front power (n-1)/R1 (in 1/m, so 1000 * mm)
                // minus the back vertex power gives the back-surface power, which is then turned
                // back into a radius in mm.
                radius_lensSurface2 = 1000.0 * (nd - 1.0) / radius_lensSurface1 - backVertexPower;
                radius_lensSurface2 = 1000.0*(nd - 1.0) / radius_lensSurface2;
            }

            // Define surface 3 and surface 4, which are the dummy surfaces that represent the
            // spectacle vertex distance and the center of rotation of the eye
            double radius_rollAtVertex = -1000.0 / backVertexPower;
            double thickness_radialMotionTol = 2.0;

            // Define the surface of the field BEFORE the spectacle lens, since it should produce an
            // image on the retina ONLY from the correction performed by the spectacle lens
            clsVector3D surfaceNormal = new clsVector3D(0, 0, 1.0);
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();

            double zCoord = Double.NegativeInfinity;
            clsPlaneSurface surface0 = new clsPlaneSurface(new clsPoint3D(0, 0, zCoord),surfaceNormal, surfaceInterfaceType.refractive);
            surface0.SurfaceAperture = new clsAperture(0.0);
            surface0.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfaces.Add(surface0);

            zCoord = 0.0;
            clsCoordinateSystem coordinateSystem_lensSurface1 = new clsCoordinateSystem();
            coordinateSystem_lensSurface1.Origin.Z = zCoord;
            // Despite the name, clsConicSurface's second argument receives the radius here and on
            // the other surfaces.
            double thickness_onAxis_mm = radius_lensSurface1;
            double conicConstant_spectacleLens = 0.0;
            clsConicSurface surface1 = new clsConicSurface(coordinateSystem_lensSurface1, thickness_onAxis_mm,
                conicConstant_spectacleLens);
            surface1.SurfaceAperture = new clsAperture(35.0);
            surface1.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface1.MaterialPost = spectacleLensMaterial;
            surfaces.Add(surface1);

            // The lens centre thickness is the fixed 2 mm held in thickness_radialMotionTol.
            zCoord += thickness_radialMotionTol;
            clsCoordinateSystem coordinateSystem_lensSurface2 = new clsCoordinateSystem();
            coordinateSystem_lensSurface2.Origin.Z = zCoord;
            thickness_onAxis_mm = radius_lensSurface2;
            clsConicSurface surface2 = new clsConicSurface(coordinateSystem_lensSurface2, thickness_onAxis_mm,
                conicConstant_spectacleLens);
            surface2.SurfaceAperture = new clsAperture(35.0);
            surface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfaces.Add(surface2);

            zCoord += (vertexDistance_mm + centerOfRotation_mm);
            clsPlaneSurface surface3 = new clsPlaneSurface(new clsPoint3D(0,0,zCoord), new clsVector3D(0,0,1), surfaceInterfaceType.refractive);
            surface3.SurfaceAperture = new clsAperture(3.0);
            surface3.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface3.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfaces.Add(surface3);

            // Surface 3 becomes the physical stop, so surfaces added before it shift this index.
            int apertureStopIndex = surfaces.Count - 1;

            // Places surface 4 so that its centre of curvature follows from its radius and the
            // stop position; a sign change in radius_rollAtVertex moves it to the other side.
            zCoord -= radius_rollAtVertex;
            clsCoordinateSystem coordinateSystem_lensSurface4 = new clsCoordinateSystem();
            coordinateSystem_lensSurface4.Origin.Z = zCoord;
            thickness_onAxis_mm = radius_rollAtVertex;
            clsConicSurface surface4 = new clsConicSurface(coordinateSystem_lensSurface4, thickness_onAxis_mm,
                0.0);
            // The aperture uses the same radius value, so it is negative for positive back vertex
            // powers.
            surface4.SurfaceAperture = new clsAperture(radius_rollAtVertex);
            surface4.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface4.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfaces.Add(surface4);

            clsFieldGroup fieldGroup_monoAberrations = new clsFieldGroup(FieldType.ParaxialImageAngle);
            fieldGroup_monoAberrations.Fields.Add(new clsPoint2D(0.0, 0.0));
            fieldGroup_monoAberrations.Weights.Add(1.0);
            fieldGroup_monoAberrations.Fields.Add(new clsPoint2D(0.0, 30.0));
            fieldGroup_monoAberrations.Weights.Add(1.0);

            clsWavelengthGroup wavelengthGroup_monoAberrations = new clsWavelengthGroup(0.550);
            clsApertureStop apertureStop = new clsApertureStop(new clsAperture(1.5),apertureStopIndex, ApertureStopType.PhysicalStop);

            return new clsOpticalSystem2(surfaces, fieldGroup_monoAberrations, wavelengthGroup_monoAberrations, apertureStop);
        }
    }
}
