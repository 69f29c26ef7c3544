namespace Theta
{
    using DotNetMatrix;

    /// <summary>
    /// Class that creates random eyes based on Rozema's 2004 paper.
    /// </summary> 
    public class clsRozemaRandomEye
    {
        private double age;
        private double[] mean;
        private string[] varNames;
        private double[,] cov;
        private double[] data;

        /// <summary>
        /// Constructor that generates eye metrics from input means and covariance matrix. 
        /// </summary>
        /// <param name="randomSeed">Seeds the random algorithm. Deterministic.</param>
        public clsRozemaRandomEye(int randomSeed)
        {
            // Mean of the dependent variables from Rozema 2004, in order of covariance matrix.
            this.mean = new double[]{39.878, 43.294, 0.297, 0.060, 0.403, -6.265, -0.166, -0.003, 0.151, 10.427,
                                     -6.864, 4.070, 0.545, 2.870, 23.667, 6.505, 22.994};

            // Labels from Rozema 2004 covariance matrix.
            this.varNames = new string[]{"Age", "KA,M", "KA,J0", "KA,J45", "EccA", "KP,M", "KP,J0", "KP,J45", "EccP", "RLA", "RLP", "T",
                                     "Pachy", "ACD", "L", "SP", "PL"};

            // Covariance matrix as a vector: from Rozema 2004 supplementary material.
            double[] vecCov = new double[]{147.821, -0.322, -0.281, -0.324, -0.825, -0.181, -0.069, -0.139,  1.271, -8.971,  1.555,
                                             5.067,  0.017, -2.554, -4.691, -6.375,  2.174,
                                            -0.322,  1.836,  0.127, -0.017,  0.010, -0.273, -0.036,  0.006, -0.108, -0.072,  0.089,
                                            -0.043, -0.002,  0.031, -0.581, -0.289,  0.065,
                                            -0.281,  0.127,  0.077,  0.004,  0.014, -0.021, -0.012,  0.002,  0.000, -0.033, -0.021,
                                             0.024, -0.001, -0.016, -0.065, -0.056,  0.060,
                                            -0.324, -0.017,  0.004,  0.051,  0.001,  0.004, -0.001, -0.004, -0.009,  0.066,  0.009,
                                            -0.022, -0.001,  0.005, -0.019,  0.038,  0.101,
                                            -0.825,  0.010,  0.014,  0.001,  0.030, -0.001, -0.001,  0.000,  0.003,  0.033, -0.021,
                                            -0.031,  0.000,  0.004,  0.035,  0.022,  0.010,
                                            -0.181, -0.273, -0.021,  0.004, -0.001,  0.050,  0.007, -0.002,  0.008,  0.030, -0.030,
                                             0.008, -0.001,  0.006,  0.107,  0.080, -0.026,
                                            -0.069, -0.036, -0.012, -0.001, -0.001,  0.007,  0.005,  0.000,  0.000,  0.000, -0.003,
                                             0.002,  0.000,  0.004,  0.021,  0.017, -0.020,
                                            -0.139,  0.006,  0.002, -0.004,  0.000, -0.002,  0.000,  0.003,  0.000, -0.009,  0.003,
                                            -0.002,  0.000, -0.001, -0.005, -0.004, -0.010,
                                             1.271, -0.108,  0.000, -0.009,  0.003,  0.008, -0.001,  0.000,  0.077, -0.196,  0.068,
                                             0.063,  0.000, -0.041, -0.033, -0.075,  0.113,
                                            -8.971, -0.072, -0.033,  0.066,  0.033,  0.030,  0.000, -0.009, -0.196,  1.924, -0.616,
                                            -0.376, -0.011,  0.316,  0.311,  0.000, -1.136,
                                             1.555,  0.089, -0.021,  0.009, -0.021, -0.030, -0.003,  0.003,  0.068, -0.616,  0.712,
                                             0.098, -0.001, -0.050, -0.172,  0.000,  0.924,
                                             5.067, -0.043,  0.024, -0.022, -0.031,  0.008,  0.002, -0.002,  0.063, -0.376,  0.098,
                                             0.191,  0.000, -0.091, -0.008,  0.000,  0.185,
                                             0.017, -0.002, -0.001, -0.001,  0.000, -0.001,  0.000,  0.000,  0.000, -0.011, -0.001,
                                             0.000,  0.001, -0.002,  0.001, -0.002, -0.012,
                                            -2.554,  0.031, -0.016,  0.005,  0.004,  0.006,  0.004, -0.001, -0.041,  0.316, -0.050,
                                            -0.091, -0.002,  0.143,  0.239,  0.264, -0.287,
                                            -4.691, -0.581, -0.065, -0.019,  0.035,  0.107,  0.021, -0.005, -0.033,  0.311, -0.172,
                                            -0.008,  0.001,  0.239,  1.233,  0.653, -1.120,
                                            -6.375, -0.289, -0.056,  0.038,  0.022,  0.080,  0.017, -0.004, -0.075,  0.000,  0.000,
                                             0.000, -0.002,  0.264,  0.653,  1.237, -0.750,
                                             2.174,  0.065,  0.060,  0.101,  0.010, -0.0261, -0.020, -0.010,  0.113, -1.136,  0.924,
                                             0.185, -0.012, -0.287, -1.120, -0.750,  4.561};

            // Carry the covariance matrix to a 2D matrix (not a vector).
            this.cov = new double[varNames.Length, varNames.Length];
            // counter walks vecCov linearly across both loops and is never reset.
            int counter = 0;
            for (int i = 0; i < varNames.Length; i++)
            {
                for (int j = 0; j < varNames.Length; j++)
                {
                    // vecCov is read row by row into cov[j, i], so each 17-value row becomes a
                    // column of cov; counter runs 0..288 and vecCov must hold exactly 17*17 = 289
                    // values.
                    this.cov[j, i] = vecCov[counter];
                    ++counter;
                }
            }

            // The 2D matrix is a mirror of the data.
            for (int i = 0; i < varNames.Length; i++)
            {
                // Starting at j = i copies one triangle over the other, so after this loop cov[j,
                // i] equals cov[i, j] and the matrix is exactly symmetric even where the typed
                // rows differ slightly.
                for (int j = i; j < varNames.Length; j++)
                {
                    this.cov[j, i] = this.cov[i, j];
                }
            }

            // CreateEye must run after cov is filled, because it reads cov and overwrites data.
            this.CreateEye(randomSeed);
        }

        /// <summary>
        /// Read-only age of the random eye in years.
        /// </summary>
        public double Age
        {
            get { return age; }
        }

        /// <summary>
        /// Read--only covariance matrix for the dependent variables in the random eyes.
        /// </summary>
        public double[,] CovarianceMatrix
        {
            get { return cov; }
        }

        /// <summary>
        /// Read-only results that are ready-to-view for an analysis table.
        /// </summary>
        public string[,] Results
        {
            get
            {
                string[,] results = new string[2, varNames.Length];
                for (int i = 0; i < varNames.Length; i++)
                {
                    results[0, i] = this.varNames[i];
                    results[1, i] = string.Format("{0:f3}", this.data[i]);
                }
                return results;
            }
        }

        /// <summary>
        /// Read only raw data of the random variables in the eye.
        /// </summary>
        public double[] Data
        {
            get { return data; }
        }

        public string[] DataHeader
        {
            get
            {
                return new string[] 
                { 
                    "Age", 
                    "Ant. Avg K",
                    "Ant. K_J0",
                    "Ant. K_J45",
                    "Ant. Eccen",
                    "Post. AvgK",
                    "Post. K_J0",
                    "Post. K_J45",
                    "Post. Eccen",
                    "Ant. Lens Radius",
                    "Post. Lens Radius",
                    "Lens Thickness",
                    "Pachymetry",
                    "ACD",
                    "Axial Length",
                    "Scotopic Pupil Size",
                    "Lens Power"
                };
            }
        }

        /// <summary>
        /// Private member function to generate random eye.
        /// </summary>
        /// <param name="randomSeed">Seeds random number generator. Deterministic.</param>
        private void CreateEye(int randomSeed)
        {
            // There are 17 eye metrics.
            int n = this.varNames.Length;

            // Create a 2D matrix from the asymmetric mirror of the covariance data.
            GeneralMatrix cov2 = new GeneralMatrix(n, n);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    cov2.SetElement(i, j, cov[j, i]);

            // DotNetMatrix package is based on java package JAMA.
            // Use JAMA to div covariance matrix into two square orthogonal component.
            SingularValueDecomposition svd = new SingularValueDecomposition(cov2);
            // For a symmetric covariance matrix the SVD gives U = V, so V alone is enough to
            // rebuild a symmetric square root.
            GeneralMatrix V = svd.GetV();
            // The result of Transpose is discarded here, so V keeps its original orientation and B
            // is built as V*S*V^T below.
            V.Transpose();
            GeneralMatrix S = svd.S;

            // Create matrix of symmetric square roots of singular values.
            for (int i = 0; i < n; i++)
            {
                // The singular values of a covariance matrix are non-negative, so Sqrt gets a
                // valid argument; a negative value would give NaN and spread into every metric.
                double v = S.GetElement(i, i);
                S.SetElement(i, i, System.Math.Sqrt(v));
            }

            // Create covariance matrix from symmetric square roots of singular values.
            GeneralMatrix B = V * S * V.Transpose();

            // Create a vector of normally-distributed random.
            double[] x = clsRandomDeviates.Normal(n, randomSeed);
            // x holds n independent standard normal values; the same seed always gives the same x
            // and therefore the same eye.
            GeneralMatrix tempMat = new GeneralMatrix(n, 1);
            for (int i = 0; i < n; i++)
                tempMat.SetElement(i, 0, x[i]);

            // Create a correlated random vector.
            GeneralMatrix corrVec = B * tempMat;

            // Populate a vector of 17 eye metrics.
            this.data = new double[n];
            // data[i] = mean[i] + (B*x)[i]. Because B*B = cov, the draws have the published
            // covariance. For example, Age is 39.878 plus a deviate with variance 147.821, which
            // is a standard deviation of about 12.2 years.
            for (int i = 0; i < n; i++)
                this.data[i] = this.mean[i] + corrVec.GetElement(i, 0);
            this.age = this.data[0];
        }

        /// <summary>
        /// Public member function to get model eye with 7-surface (all rotationally-symmetric).
        /// </summary>
        /// <param name="isReversed">Specifies forward or reverse path-tracing.</param>
        /// <param name="type">Specfies normal or reverse Rozema model.</param>
        /// <returns></returns>
        public clsOpticalSystem2 GetModel(bool isReversed, RozemaEyeType type)
        {
            // The public overload always asks for a relaxed eye. isAccommodated = false is also
            // what makes the reversed path add its "Dummy" image plane.
            return this.GetModel(false, isReversed, type);
        }

        /// <summary>
        /// Private member function to get either an accommodated 
        /// or relaxed eye dependening on isAccommodated.
        /// </summary>
        /// <param name="isAccommodated">Specifies whether demand is for an accommodated eye.</param>
        /// <param name="isReversed">Specifies whether ray-trace is to be reversed.</param>
        /// <param name="type">Specifies whether geometry to be reversed.</param>
        /// <returns></returns>
        private clsOpticalSystem2 GetModel(bool isAccommodated, bool isReversed, RozemaEyeType type)
        {
            clsFieldGroup fields;
            clsWavelengthGroup wlgroup;
            int objIndex;
            clsApertureStop aperture;

            if (isReversed == true)
            {
                var surfaces = this.GetBaseSurfacesReversed(isAccommodated, type);

                fields = new clsFieldGroup(FieldType.ObjectHeight);
                // The reversed trace starts at the retina, so its fields are object heights (0 and
                // 5) rather than angles.
                fields.Fields.Add(new clsPoint2D(0, 0));
                fields.Weights.Add(1);
                fields.Fields.Add(new clsPoint2D(0, 5));
                fields.Weights.Add(1);

                wlgroup = new clsWavelengthGroup(standardWavelengths.nd);

                // objIndex 3 is the position of the stop surface in the surface list. In forward
                // order index 3 is "Iris"; in the reversed list index 3 is a different surface.
                objIndex = 3;
                aperture = new clsApertureStop(new clsAperture(1.5), objIndex, ApertureStopType.EntrancePupil);

                clsOpticalSystem2 os = new clsOpticalSystem2(
                    surfaces,
                    fields,
                    wlgroup,
                    aperture);
                return os;
            }

            var surfaces2 = this.GetBaseSurfaces(isAccommodated, type);

            fields = new clsFieldGroup(FieldType.ObjectAngle);
            fields.Fields.Add(new clsPoint2D(0, 0));
            fields.Weights.Add(1);

            wlgroup = new clsWavelengthGroup(standardWavelengths.nd);

            objIndex = 3;
            aperture = new clsApertureStop(new clsAperture(1.5), objIndex, ApertureStopType.EntrancePupil);

            clsOpticalSystem2 os2 = new clsOpticalSystem2(
                surfaces2,
                fields,
                wlgroup,
                aperture);
            return os2;
        }

        /// <summary>
        /// Private member function to create Rozema (reciprocal-radii) eye surfaces
        /// for forward optical path. Translated from VBA code.
        /// </summary>
        /// <param name="isAccommodated">Specifies whether the eye is to be accommodated.</param>
        /// <param name="type">Specifies normal or reverse Rozema geometry.</param>
        /// <returns>List of base surfaces (no fields, apertures, wavelengths, marginal rays, or chief rays).</returns>
        private System.Collections.Generic.List<clsOpticalSurface> GetBaseSurfaces(bool isAccommodated, RozemaEyeType type)
        {
            clsVector3D yAxis = new clsVector3D(0, 0, 1);
            System.Collections.Generic.List<clsOpticalSurface> surfaces = new System.Collections.Generic.List<clsOpticalSurface>();

            // Object plane.
            double z = double.NegativeInfinity;
            clsPlaneSurface pl = new clsPlaneSurface(new clsPoint3D(0, 0, z), yAxis, surfaceInterfaceType.refractive);
            pl.SurfaceAperture = new clsAperture(0);
            pl.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfaces.Add(pl);

            // Anterior cornea.
            z = 0.0;
            clsCoordinateSystem cs = new clsCoordinateSystem();
            cs.Origin.Z = z;

            // From Waring, here, S1 = 337.2/ROC, S3 = -Q, where p = 1 - Q
            double roc = this.data[1];
            // The eccentricity is stored as e, and Q = -e^2. For example, EccA 0.403 gives Q of
            // about -0.162.
            double Q = -this.data[4] * this.data[4];

            // The first argument is 337.2 divided by the KA,M keratometry value, which converts
            // power to a radius. For example, 43.294 gives about 7.79.
            clsConicSurface conic = new clsConicSurface(cs, 337.2 / roc, Q);
            conic.Name = "Ant. Cornea";
            conic.SurfaceAperture = new clsAperture(6);
            conic.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            surfaces.Add(conic);

            // Post. cornea
            z = z + this.data[12];
            cs = new clsCoordinateSystem();
            cs.Origin.Z = z;

            // The posterior cornea power KP,M is negative, so dividing -40.8 by it gives a
            // positive radius. For example, -6.265 gives about 6.51.
            roc = -40.799999999999955 / this.data[5];
            Q = -this.data[8] * this.data[8];
            conic = new clsConicSurface(cs, roc, Q);
            conic.Name = "Post. Cornea";
            conic.SurfaceAperture = new clsAperture(6);
            conic.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surfaces.Add(conic);

            // Iris.
            z = z + this.data[13];
            pl = new clsPlaneSurface(new clsPoint3D(0, 0, z), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            pl.Name = "Iris";
            pl.SurfaceAperture = new clsAperture(6);
            pl.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            pl.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surfaces.Add(pl);

            // The anterior lens sits on the iris plane, so this step adds zero.
            z = z + 0.0;
            cs = new clsCoordinateSystem();
            cs.Origin.Z = z;
            roc = this.data[9];
            Q = -2.57;
            conic = new clsConicSurface(cs, roc, Q);
            conic.Name = "Ant. Lens";
            conic.SurfaceAperture = new clsAperture(3.0);
            conic.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.LensHuman_AZEye15);
            surfaces.Add(conic);

            z = z + this.data[11];
            cs = new clsCoordinateSystem();
            cs.Origin.Z = z;
            roc = this.data[10];
            Q = -1.64;
            conic = new clsConicSurface(cs, roc, Q);
            conic.Name = "Post. Lens";
            conic.SurfaceAperture = new clsAperture(4);
            conic.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surfaces.Add(conic);

            // Retina.
            z = this.data[14];
            cs = new clsCoordinateSystem();
            cs.Origin.Z = z;
            roc = -12.0;
            Q = 0.0;
            conic = new clsConicSurface(cs, roc, Q);
            conic.Name = "Retina";
            conic.SurfaceAperture = new clsAperture(10.8);
            conic.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surfaces.Add(conic);

            return surfaces;
        }

        /// <summary>
        /// Private member function to create Rozema (reciprocal-radii) eye surfaces
        /// for reverse optical path. Translated from VBA code.
        /// </summary>
        /// <param name="isAccommodated">Specifies whether the eye is to be accommodated.</param>
        /// <param name="eyeType">Specifies whether geometry to be reversed to standard Rozema.</param>
        /// <returns>List of base surfaces (no fields, apertures, wavelengths, marginal rays, or chief rays).</returns>
        private System.Collections.Generic.List<clsOpticalSurface> GetBaseSurfacesReversed(bool isAccommodated, RozemaEyeType eyeType)
        {
            System.Collections.Generic.List<clsOpticalSurface> surfaces = this.GetBaseSurfaces(isAccommodated, eyeType);
            int line = surfaces.Count;

            clsVector3D yAxis = new clsVector3D(0, 0, 1);

            System.Collections.Generic.List<clsOpticalSurface> surfacesReversed = new System.Collections.Generic.List<clsOpticalSurface>();

            // Object plane.
            double z = surfaces[line - 2].CoordSystem.Origin.Z - surfaces[line - 1].CoordSystem.Origin.Z;

            // The loop runs to line-2, so the forward object plane at index 0 is never copied.
            for (int i = 0; i < (line - 1); i++)
            {
                clsCoordinateSystem cs = new clsCoordinateSystem();
                cs.Origin.Z = z;

                if (i < (line - 2))
                {
                    // Each step adds the forward gap between surface (line-1-i) and the one before
                    // it, so the spacings are kept in reverse order.
                    z = z + surfaces[line - 1 - i].CoordSystem.Origin.Z - surfaces[line - 2 - i].CoordSystem.Origin.Z;
                }
                else
                {
                    // The object plane of the forward list has z = -infinity, so its gap cannot be
                    // used; a fixed 20 is added instead.
                    z = z + 20;
                }

                if (surfaces[line - 1 - i].GetType() == typeof(clsConicSurface))
                {
                    // Reversing the direction of travel flips the sign of the curvature; the conic
                    // constant stays the same.
                    double radius = -surfaces[line - 1 - i].GetRadius();
                    double Q = surfaces[line - 1 - i].GetConicConstant();

                    clsConicSurface conic = new clsConicSurface(cs, radius, Q);
                    conic.SurfaceAperture = new clsAperture(surfaces[line - 1 - i].SurfaceAperture.SemiDiameter);
                    // The first reversed surface (the retina) is given no MaterialPre.
                    if (i != 0)
                    {
                        conic.MaterialPre = surfaces[line - 1 - i].MaterialPost;
                    }
                    if (i < (line - 2))
                    {
                        // Pre and post media swap when the path is reversed. The last copied
                        // surface is the anterior cornea, which exits into air.
                        conic.MaterialPost = surfaces[line - 1 - i].MaterialPre;
                    }
                    else
                    {
                        conic.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                    }
                    conic.Name = surfaces[line - 1 - i].Name;
                    surfacesReversed.Add(conic);
                }
                else
                {
                    clsPlaneSurface plane = new clsPlaneSurface(cs.Origin, yAxis, surfaceInterfaceType.refractive);
                    // Planes in the reversed list, here only the iris, get a fixed semi-diameter
                    // of 5.6477 instead of the forward value.
                    plane.SurfaceAperture = new clsAperture(5.6477);
                    plane.MaterialPre = surfaces[line - 1 - i].MaterialPost;
                    plane.MaterialPost = surfaces[line - 1 - i].MaterialPre;
                    plane.Name = surfaces[line - 1 - i].Name;
                    surfacesReversed.Add(plane);
                }
            }

            if (!isAccommodated) // Add imaging plane for unaccommodated eye.
            {
                clsPlaneSurface dummy = new clsPlaneSurface(new clsPoint3D(0, 0, z), yAxis, surfaceInterfaceType.refractive);
                dummy.SurfaceAperture = new clsAperture(0);
                dummy.MaterialPre = surfacesReversed[surfacesReversed.Count - 1].MaterialPost;
                dummy.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                dummy.Name = "Dummy";

                surfacesReversed.Add(dummy);

                // After the dummy plane, the final plane is pushed to +infinity. When the eye is
                // accommodated, that final plane stays at the finite z instead.
                z = double.PositiveInfinity;
            }

            clsPlaneSurface push = new clsPlaneSurface(new clsPoint3D(0, 0, z), yAxis, surfaceInterfaceType.refractive);
            push.SurfaceAperture = new clsAperture(double.PositiveInfinity);
            push.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            surfacesReversed.Add(push);

            return surfacesReversed;
        }
    }
}
