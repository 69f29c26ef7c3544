/*
 * Holds one corneal topography exam as parallel Cartesian and polar point arrays with per-point
 * maps (sag, powers, pachymetry), grid dimensions and a no-data marker value. Each constructor
 * copies the input points into new objects and derives the other coordinate set through
 * clsGeometry. Extrapolate reads sag meridian by meridian from a ring-major polar grid and fits
 * the outermost valid points of each meridian. It extends them in 0.5 steps to radius 6 and stores
 * the result as a new polar exam. GetCRTProfile returns a piecewise lens depth at a radius.
 * GetCornealAberration traces rays through a model built from the exam's Zernike fit and refits
 * the path differences as Zernike coefficients.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsTopoExam
    {
        #region Constructors
        /// <summary>
        /// Constructor that is used to create topography measured in cartesian coordinates.
        /// </summary>
        /// <param name="xyCoords">XY coordinates</param>
        /// <param name="dim"></param>
        /// <param name="badData"></param>
        /// <param name="topographer"></param>
        public clsTopoExam(clsPoint2D[] xyCoords, int dim, double badData, TopoType topographer)
        {
            int numPoints;
            int n;

            numPoints = xyCoords.Length;
            coord = new clsPoint2D[numPoints];
            // Each point is copied into a new clsPoint2D, so later edits to the caller's points do
            // not reach coord.
            for (n = 0; n < numPoints; n++)
                coord[n] = new clsPoint2D(xyCoords[n].X, xyCoords[n].Y);
            polarCoord = clsGeometry.Convert2Polar(xyCoords);
            // A single dim makes a square grid; rings and merid stay 0 for exams built by the
            // Cartesian constructors.
            columns = dim;
            rows = dim;
            noData = badData;
            type = topographer;
            coorType = TopoCoorType.cartesian;
            // validIndices starts empty, and sag, powers and pachymetry stay null until assigned
            // through their properties.
            validIndices = new List<int>();
        }

        public clsTopoExam(clsPoint2D[] xyCoords, int xdim, int ydim, double noData, TopoType topographer)
        {
            int numPoints;
            int n;

            numPoints = xyCoords.Length;
            coord = new clsPoint2D[numPoints];
            for (n = 0; n < numPoints; n++)
                coord[n] = new clsPoint2D(xyCoords[n].X, xyCoords[n].Y);
            polarCoord = clsGeometry.Convert2Polar(xyCoords);
            columns = xdim;
            rows = ydim;
            this.noData = noData;
            type = topographer;
            coorType = TopoCoorType.cartesian;
            validIndices = new List<int>();
        }

        /// <summary>
        /// Constructor that is used to hold topography measured in polar coordinates
        /// </summary>
        /// <param name="polarCoords"></param>
        /// <param name="ringNum"></param>
        /// <param name="meridNum"></param>
        /// <param name="badData"></param>
        /// <param name="topographer"></param>
        public clsTopoExam(clsPolarPoint2D[] polarCoords, int ringNum, int meridNum, 
                                        double badData, TopoType topographer)
        {
            int numPoints;
            int n;

            numPoints = polarCoords.Length;
            polarCoord = new clsPolarPoint2D[numPoints];
            for (n = 0; n < numPoints; n++)
                polarCoord[n] = new clsPolarPoint2D(polarCoords[n].R, polarCoords[n].Theta);
            // The Cartesian set is derived from the caller's polar array, and rows and columns
            // stay 0 for polar exams.
            coord = clsGeometry.Convert2Cartesian(polarCoords);
            rings = ringNum;
            merid = meridNum;
            noData = badData;
            type = topographer;
            coorType = TopoCoorType.polar;
            validIndices = new List<int>();
        }
        #endregion

        #region Properties
        public clsTopoExam ExtrapolatedSurface
        {
            get { return extrapolatedSurface; }
        }

        public List<List<clsPoint2D>> ExtrapolatedProfile
        {
            get { return extrapolatedProfile; }
        }

        public clsPoint2D GeometricCenter
        {
            get { return geometricCenter; }
            set { geometricCenter = value; }
        }

        public double HVID
        {
            get { return hvid; }
            set { hvid = value; }
        }

        public clsPoint2D[] Coord
        {
            get { return coord; }
            set { coord = value; }
        }

        public clsPolarPoint2D[] PolarCoord
        {
            get { return polarCoord; }
            set { polarCoord = value; }
        }

        public double[] Sag
        {
            get { return sag; }
            set { sag = value; }
        }

        public double[] AxialPower
        {
            get { return axialPower; }
            set { axialPower = value; }
        }

        public double[] TangentialPower
        {
            get { return tangentialPower; }
            set { tangentialPower = value; }
        }

        public double[] Pachymetry
        {
            get { return pachymetry; }
            set { pachymetry = value; }
        }

        public List<int> ValidIndices
        {
            get { return validIndices; }
            set { validIndices = value; }
        }

        public double NoData
        {
            get { return noData; }
            set { noData = value; }
        }

        public int Rings
        {
            get { return rings; }
            set { rings = value; }
        }

        public int Merid
        {
            get { return merid; }
            set { merid = value; }
        }

        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        public TopoCoorType CoorType
        {
            get { return coorType; }
        }

        public TopoType Type
        {
            get { return type; }
        }
        #endregion

        #region Member functions
        public void Extrapolate()
        {
            // Exactly nine points are used per fit: the last nine valid points of a meridian,
            // ordered by ring.
            int minRequiredPointsForFitting = 9;
            // Only Keratron and TMS exams are handled; any other type throws SystemException. The
            // method needs sag set with at least rings·merid entries, plus matching polarCoord
            // entries.
            if ((type == TopoType.Keratron) || (type == TopoType.TMS))
            {
                this.extrapolatedProfile = new List<List<clsPoint2D>>();
                List<clsPoint2D> aProfile = new List<clsPoint2D>();
                List<clsPolarPoint2D> extrapolatedPoints = new List<clsPolarPoint2D>();
                List<double> extrapolatedSag = new List<double>();
                for (int m = 0; m < merid; m++)
                {
                    aProfile = new List<clsPoint2D>();
                    for (int r = 0; r < rings; r++)
                    {
                        // Sag is stored ring-major, with all meridians of one ring adjacent; for
                        // merid = 256, ring 2 and meridian 5 give index 517.
                        int index = r * merid + m;
                        // The marker is matched by exact equality. Every valid measured point also
                        // goes into extrapolatedPoints, so the new surface holds measured data
                        // plus the extension.
                        if (sag[index] != noData)
                        {
                            aProfile.Add(new clsPoint2D(this.polarCoord[index].R, sag[index]));
                            extrapolatedPoints.Add(new clsPolarPoint2D(polarCoord[index].R, polarCoord[index].Theta));
                            extrapolatedSag.Add(sag[index]);
                        }
                    }
                    // The measured profile of each meridian is appended, and its extension list
                    // follows it only when the fit runs. Once a fit has run, position m in
                    // extrapolatedProfile no longer matches meridian m.
                    this.extrapolatedProfile.Add(aProfile);
                    if (aProfile.Count >= minRequiredPointsForFitting)
                    {
                        // This local coord hides the field of the same name inside this block.
                        clsPoint2D[] coord = new clsPoint2D[minRequiredPointsForFitting];
                        for (int n = 0; n < minRequiredPointsForFitting; n++)
                        {
                            // select points near the end for polynomial fitting
                            int nStart = aProfile.Count - minRequiredPointsForFitting + n;
                            coord[n] = new clsPoint2D(aProfile[nStart].X, aProfile[nStart].Y);
                        }
                        // Fits the nine (radius, sag) pairs with clsPolynomialFit, passing 3, and
                        // evaluates the fit at each new radius.
                        clsPolynomialFit poly = new clsPolynomialFit(coord, 3);
                        List<clsPoint2D> extrapolated = new List<clsPoint2D>();
                        // The extension starts 0.5 past the last valid radius and steps by 0.5 up
                        // to 6.0 inclusive. A last radius of 4.2 gives 4.7, 5.2 and 5.7. Past 5.5
                        // no points are made, but an empty list is still appended.
                        double sta = aProfile[aProfile.Count - 1].X + 0.5;
                        double end = 6.0;
                        for (double r = sta; r <= end; r = r + 0.5)
                        {
                            extrapolated.Add(new clsPoint2D(r, poly.EvaluateAt(r)));
                            // The angle is rebuilt as m·2π/merid rather than taken from the
                            // measured theta; with merid = 256, m = 64 gives π/2.
                            extrapolatedPoints.Add(new clsPolarPoint2D(r, m * 2 * Math.PI / merid));
                            extrapolatedSag.Add(poly.EvaluateAt(r));
                        }
                        extrapolatedProfile.Add(extrapolated);
                    }
                }
                // update extrapolated surface
                int numPoints = extrapolatedPoints.Count;
                // Points are ordered meridian by meridian, measured then extended, not ring-major
                // like the source.
                clsPolarPoint2D[] PolarCoords = new clsPolarPoint2D[numPoints];
                double[] sagExtrapolated = new double[numPoints];
                for (int n = 0; n < numPoints; n++)
                {
                    PolarCoords[n] = new clsPolarPoint2D(extrapolatedPoints[n].R, extrapolatedPoints[n].Theta);
                    sagExtrapolated[n] = extrapolatedSag[n];
                }
                // The new exam is always typed Keratron and reuses this exam's rings, merid and
                // noData, even though its point count generally differs from rings·merid.
                this.extrapolatedSurface = new clsTopoExam(PolarCoords, rings, merid, this.noData, TopoType.Keratron);
                // Sag is written to the private field because the polar constructor does not
                // accept sag.
                this.extrapolatedSurface.sag = sagExtrapolated;
            }
            else
                throw new SystemException("Extrapolation not implement for this topography type");
        }

        /// <summary>
        /// Calculates CRT midperipheral profile with three part: clsPoint2D parabola, third order aspherical, and linear.
        /// Baseline profile by Arbelaez et al. J Refract Surg, vol15, 1999, 310-317.
        /// </summary>
        /// <param name="r">Corneal radius (in mm)</param>
        /// <param name="BC">Base curve of corneal topography (in mm)</param> 
        /// <param name="RZD">Reverse zone diameter of CRT lens (in mm)</param> 
        /// <param name="LZA">Lens zone angle (in degrees)</param>
        /// <returns></returns>
        public static double GetCRTProfile(double r, double BC, double RZD, double LZA)
        {
            // Returns depth as a negative value below the apex. Up to r = 3 it is a circle of
            // radius BC. From 3 to 4 it is a cubic that matches depth and slope at both ends. From
            // 4 to 5.25 it is a straight line, and beyond 5.25 it is 0. Negative r within 3
            // follows the circle symmetrically.
            double aCRTProfile = 0;
            double Zone1Diameter_mm = 6; // ZEISS baseline design
            double ReverseZoneDiameter_mm = 8; // ZEISS baseline design
            double outerZoneTransitionRadius_mm = 9.924;
            double outerZoneTransitionSagArc_mm = 10.41576;
            double OpticalZoneRadius_mm = 10.5;

            if (r <= 0.5 * Zone1Diameter_mm)
            {
                // For BC = 8 and r = 2: -8 + √60 ≈ -0.254. A BC smaller than r gives NaN.
                aCRTProfile = -BC + Math.Sqrt(BC * BC - r * r);
                return aCRTProfile;
            }
            else
            {
                // G and H are the circle's height and depth at r = 3, and slopeAtZ1 is the
                // circle's slope there. For BC = 8: G = √55 ≈ 7.416, H ≈ 0.584 and slope ≈ 0.4045.
                double G = Math.Sqrt(BC * BC - 0.25 * Zone1Diameter_mm * Zone1Diameter_mm);
                double H = BC - G;
                double slopeAtZ1 = 0.5 * Zone1Diameter_mm / G;
                // RZD is scaled by 0.001 before being added, so RZD = 500 puts the depth at r = 4
                // at H + 0.5.
                double end_depth = H + 0.001 * RZD;
                // Degrees are converted to a slope: 33° gives tan ≈ 0.649.
                double LZA_slope = Math.Tan(LZA * Math.PI / 180); // Lens zone slope

                if (r > 0.5 * Zone1Diameter_mm && r <= 0.5 * ReverseZoneDiameter_mm)
                {
                    double sta_r; double end_r;
                    sta_r = 0.5 * Zone1Diameter_mm;
                    end_r = 0.5 * ReverseZoneDiameter_mm;

                    // Rows 0 and 2 fix the value of a + b·r + c·r² + d·r³ at r = 3 and r = 4, and
                    // rows 1 and 3 fix its derivative there. Entries not set stay zero. The system
                    // is solved by matrix inverse again on every call in this zone.
                    DotNetMatrix.GeneralMatrix coeff = new DotNetMatrix.GeneralMatrix(4, 4);
                    DotNetMatrix.GeneralMatrix results = new DotNetMatrix.GeneralMatrix(4, 1);

                    coeff.SetElement(0, 0, 1); coeff.SetElement(0, 1, sta_r); coeff.SetElement(0, 2, sta_r * sta_r); coeff.SetElement(0, 3, sta_r * sta_r * sta_r);
                    coeff.SetElement(1, 1, 1); coeff.SetElement(1, 2, 2 * sta_r); coeff.SetElement(1, 3, 3 * sta_r * sta_r);
                    coeff.SetElement(2, 0, 1); coeff.SetElement(2, 1, end_r); coeff.SetElement(2, 2, end_r * end_r); coeff.SetElement(2, 3, end_r * end_r * end_r);
                    coeff.SetElement(3, 1, 1); coeff.SetElement(3, 2, 2 * end_r); coeff.SetElement(3, 3, 3 * end_r * end_r);

                    results.SetElement(0, 0, H);
                    results.SetElement(1, 0, slopeAtZ1);
                    results.SetElement(2, 0, end_depth);
                    results.SetElement(3, 0, LZA_slope);

                    DotNetMatrix.GeneralMatrix ans = coeff.Inverse() * results;
                    aCRTProfile = ans.GetElement(0, 0) + ans.GetElement(1, 0) * r + ans.GetElement(2, 0) * r * r + ans.GetElement(3, 0) * r * r * r;
                    // The sign is flipped so depth is negative below the apex, like the circle
                    // zone.
                    aCRTProfile = -1.0 * aCRTProfile;

                    return aCRTProfile;
                }
                else if (r > 0.5 * ReverseZoneDiameter_mm && r <= 0.5 * outerZoneTransitionRadius_mm)
                {
                    // The line starts at end_depth with slope LZA_slope at r = 4, continuing the
                    // cubic's end value and slope, and it runs up to 0.5·9.924 = 4.962.
                    aCRTProfile = end_depth + LZA_slope * (r - 0.5 * ReverseZoneDiameter_mm);
                    aCRTProfile = -1.0 * aCRTProfile;
                    return aCRTProfile;
                }
                else
                {
                    double arc100, arc10228, outStart;
                    double MZR10228;
                    // outStart is the line's depth at r = 4.962.
                    outStart = end_depth + LZA_slope * (0.5 * outerZoneTransitionRadius_mm - 0.5 * ReverseZoneDiameter_mm); 
                    double slope10228tangent = Math.Tan(LZA * Math.PI / 180);
                    // slope10228tangent equals LZA_slope, so arc10228 is the line's depth at r =
                    // 5.20788. The difference arc10228 − outStart is LZA_slope·0.24588, and
                    // slopeOut = 2·0.24588·LZA_slope/0.49176 = LZA_slope. Both outer pieces
                    // therefore continue the same straight line.
                    arc10228 = end_depth + 0.5 * slope10228tangent * (outerZoneTransitionSagArc_mm - ReverseZoneDiameter_mm);

                    if (r > 0.5 * outerZoneTransitionRadius_mm && r <= 0.5 * outerZoneTransitionSagArc_mm)
                    {
                        double slopeOut = 2.0 * (arc10228 - outStart) / (outerZoneTransitionSagArc_mm - outerZoneTransitionRadius_mm); 
                        aCRTProfile = outStart + slopeOut * (r - 0.5 * outerZoneTransitionRadius_mm);
                        aCRTProfile = -1.0 * aCRTProfile;
                        return aCRTProfile;
                    }
                    else if (r > 0.5 * outerZoneTransitionSagArc_mm && r <= 0.5 * OpticalZoneRadius_mm)
                    {
                        // This is the same formula as the branch above, covering 5.20788 < r ≤
                        // 5.25.
                        double slopeOut = 2.0 * (arc10228 - outStart) / (outerZoneTransitionSagArc_mm - outerZoneTransitionRadius_mm); 
                        aCRTProfile = outStart + slopeOut * (r - 0.5 * outerZoneTransitionRadius_mm);
                        aCRTProfile = -1.0 * aCRTProfile;
                        return aCRTProfile;
                    }
                    else
                        return aCRTProfile;
                }
            }
        }

        public static clsZernike GetCornealAberration(clsTopoExam anteriorCornea)
        {
            // Defaults: fit radius 3.0 and order 4.
            double maxr = 3.0; // use 6mm zone
            int order = 4;
            return GetCornealAberration(anteriorCornea, maxr, order);
        }

        /// <summary>
        /// Determine the wavefront aberration of the corneal surface.
        /// Reference: Wang, L., D. D. Koch, et al. (2003). "Corneal and Total Optical Aberrations in a Pseudophakic Population." Journal of Cataract Refractive Surgery 29(9): 1668-1677.
        /// </summary>
        /// <param name="anteriorCornea"></param>
        /// <returns></returns>
        public static clsZernike GetCornealAberration(clsTopoExam anteriorCornea, double maxr, int order)
        {
            // The exam's surface is fitted to Zernike terms up to maxr and order. Piston and tilt
            // are removed, the terms pass through Mirror, and they are negated. A surface is then
            // rebuilt from these coefficients.
            clsZernike surfZer = new clsZernike(anteriorCornea, maxr, order);
            double[] surfcoeff = clsZernike.RemovePiston(surfZer.ACoef);
            surfcoeff = clsZernike.RemoveTilt(surfcoeff);
            surfcoeff = clsZernike.Mirror(surfcoeff);
            for (int n = 0; n < surfcoeff.Length; n++)
                surfcoeff[n] = -surfcoeff[n];
            surfZer = new clsZernike(surfcoeff, maxr);
            // The last entry of the rebuilt fit's Radius list serves as the radius in the
            // image-plane distance below.
            double BOZD = surfZer.Radius[surfZer.Radius.Count - 1];

            // create start wavefront
            clsFieldGroup fields = new clsFieldGroup(FieldType.ObjectAngle); // only on axix field
            clsWavelengthGroup wavelengths = new clsWavelengthGroup(standardWavelengths.nd);
            clsApertureStop aperture = new clsApertureStop(new clsAperture(maxr), 1, ApertureStopType.EntrancePupil);
            List<clsOpticalSurface> surfs = new List<clsOpticalSurface>();
            clsOpticalMaterial cornea = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            // Surface 0: plane surface
            clsPoint3D origin = new clsPoint3D(0, 0, -Double.PositiveInfinity);
            clsVector3D normal1 = new clsVector3D(0.0, 0.0, 1.0);
            clsPlaneSurface surf0 = new clsPlaneSurface(origin, normal1, surfaceInterfaceType.refractive);
            surfs.Add(surf0);
            // Surface 1: Zernike surface
            clsZernikeSurface surf1 = new clsZernikeSurface(new clsCoordinateSystem(), surfZer);
            surf1.MaterialPost = cornea;
            surfs.Add(surf1);
            // determine location of surface 2 such that all rays with different theta and R pass the same stop on plane surface 3
            double n1 = cornea.RefractiveIndex(0.001 * wavelengths.PrimaryWavelength_um);
            // For n1 = 1.376 and BOZD = 7.8: 10.7328 / 0.376 ≈ 28.545.
            double radius_from_wf_system_to_image_plane = (n1 * BOZD) / (n1 - 1); // d = n*r/(n-1)
            clsPlaneSurface surf2 = new clsPlaneSurface(new clsPoint3D(0, 0, radius_from_wf_system_to_image_plane), normal1, surfaceInterfaceType.refractive);
            surf2.MaterialPost = cornea;
            surfs.Add(surf2);
            // Semi-diameter 0: no vignetting test on any surface; the pupil is the maxr zone.
            foreach (clsOpticalSurface surf in surfs) surf.SurfaceAperture = new clsAperture(0.0);
            // Trace reference ray along the axis
            clsOpticalSystem2 opsys = new clsOpticalSystem2(surfs, fields, wavelengths, aperture);
            // The axial ray at pupil position (0,0) is traced first, and its raytrace is kept as
            // the reference for every OPD below.
            opsys.Trace(0, 0, 0, 0, wavelengths.PrimaryIndex);
            strctRay2[,] raytrace1 = opsys.Raytrace;
            // Trace rays until they hit plane surface
            clsPolarGrid polarGrid = new clsPolarGrid(maxr, 10, 36);
            // The sample points come from clsPolarGrid built with maxr, 10 and 36; their radius
            // and angle are kept for the refit.
            clsPolarPoint2D[] polarCoords = polarGrid.Points;
            int numPoints = polarCoords.Length;
            double[] radius, theta, OPDs;
            radius = new double[numPoints];
            theta = new double[numPoints];
            OPDs = new double[numPoints];
            for (int n = 0; n < numPoints; n++)
            {
                radius[n] = polarCoords[n].R;
                theta[n] = polarCoords[n].Theta;
                // Pupil coordinates are normalized by maxr, so R = 1.5, theta = 0 and maxr = 3
                // give (0.5, 0).
                double normalized_x = (radius[n] * Math.Cos(theta[n])) / maxr;
                double normalized_y = (radius[n] * Math.Sin(theta[n])) / maxr;
                opsys.Trace(0.0, 0.0, normalized_x, normalized_y, wavelengths.PrimaryIndex);
                strctRay2[,] raytrace2 = opsys.Raytrace;
                // Each ray's GetOPD against the axial reference is scaled by 1000 before storage.
                double OPD_nm = 1000 * opsys.GetOPD(raytrace1, raytrace2);
                OPDs[n] = OPD_nm;
            }
            // The sampled differences are refitted over the same maxr and order, with -9999.0
            // passed as the last argument.
            clsZernike cornealZernike = new clsZernike(radius, theta, OPDs, maxr, order, -9999.0);
            double primarySeidel = cornealZernike.ACoef[0] / wavelengths.PrimaryWavelength_um;
            double secondarySeidel = 0, tertiarySeidel = 0, quaternarySeidel = 0;
            if (order >= 2)
                secondarySeidel = cornealZernike.ACoef[4] / wavelengths.PrimaryWavelength_um;
            if (order >= 4)
                tertiarySeidel = cornealZernike.ACoef[12] / wavelengths.PrimaryWavelength_um;
            if (order >= 6)
                quaternarySeidel = cornealZernike.ACoef[24] / wavelengths.PrimaryWavelength_um;
            // The result is the fit of traced path differences, not the surface fit built above.
            return cornealZernike;
        }
        #endregion

        #region Data member
        /// <summary>
        /// coord and polarCoord describe the same points in the same order.
        /// </summary>
        private clsPoint2D[] coord;
        private clsPolarPoint2D[] polarCoord;
        private double[] sag;
        private double[] axialPower;
        private double[] tangentialPower;
        private double[] pachymetry;
        private List<int> validIndices;
        /// <summary>
        /// Compared by exact equality in Extrapolate; matching sag values are skipped.
        /// </summary>
        private double noData;
        // polar
        private int rings;
        private int merid;

        // cartesian
        private int rows;
        private int columns;

        private TopoCoorType coorType;
        private TopoType type;
        private clsPoint2D geometricCenter;
        private double hvid;

        // extrapolated surface
        private List<List<clsPoint2D>> extrapolatedProfile;
        /// <summary>
        /// Stays null until Extrapolate completes for a Keratron or TMS exam.
        /// </summary>
        private clsTopoExam extrapolatedSurface;
        #endregion

    }
}
