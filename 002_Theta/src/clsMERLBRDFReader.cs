/*
 * Loads a binary BRDF table and looks up RGB reflectance for a pair of incoming and outgoing
 * directions. The constructor reads the whole table into one double array. Get converts the two
 * directions to half and difference angles and maps three of those angles to bin indices. It then
 * combines the indices into one offset and reads one value from each of three colour blocks,
 * scaling each by its channel factor.
 */
using System;
using System.IO;

namespace Theta
{
    public class clsMERLBRDFReader
    {
        /// <summary>
        /// Red, green and blue blocks stored back to back, in file order.
        /// </summary>
        private double[] brdf;

        /// <summary>
        /// Fixed resolution used for indexing in Get; the phi-diff axis uses only half of its 360,
        /// giving 180 bins.
        /// </summary>
        private int BRDF_SAMPLING_RES_THETA_H = 90;
        private int BRDF_SAMPLING_RES_THETA_D = 90;
        private int BRDF_SAMPLING_RES_PHI_D   = 360;

        private double RED_SCALE   = 1.0/1500.0;
        private double GREEN_SCALE = 1.15 / 1500.0;
        private double BLUE_SCALE  = 1.66 / 1500.0;

        public clsMERLBRDFReader(string filename)
        {
            // Layout: three 32-bit ints giving the dimensions, then 3 * dims[0] * dims[1] *
            // dims[2] doubles.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            int[] dims = new int[3];
            for (int d = 0; d < 3; d++)
                dims[d] = br.ReadInt32();

            int n = dims[0] * dims[1] * dims[2];
            brdf = new double[3 * n];

            for (int i = 0; i < 3 * n; i++)
                brdf[i] = br.ReadDouble();

            br.Close();
            fs.Dispose();
        }

        public clsRGB Get(
            double thetaIn_rad, double phiIn_rad,
            double thetaOut_rad, double phiOut_rad)
        {
            //Convert a pair of directions to the corresponding half-angle and
            // diffrence vector coodinate state
            double thetaHalf = 0.0, phiHalf = 0.0,
                   thetaDiff = 0.0, phiDiff = 0.0;

            StandardCoordinates2HalfDiffCoordinates(
                thetaIn_rad, phiIn_rad,
                thetaOut_rad, phiOut_rad,
                ref thetaHalf, ref phiHalf,
                ref thetaDiff, ref phiDiff);

            // Offset = phiDiffIdx + 180 * thetaDiffIdx + 16200 * thetaHalfIdx, so phi-diff varies
            // fastest and phiHalf plays no part; e.g. indices (10, 45, 2) give 10 + 8100 + 32400 =
            // 40510.
            int index = phiDiffIndex(phiDiff);
            index += thetaDiffIndex(thetaDiff)*BRDF_SAMPLING_RES_PHI_D/2;
            index += thetaHalfIndex(thetaHalf)*BRDF_SAMPLING_RES_PHI_D/2*BRDF_SAMPLING_RES_THETA_D;

            double r = brdf[index] * RED_SCALE;
            // Green and blue start one and two block lengths later: 1,458,000 and 2,916,000
            // entries.
            double g = brdf[index + BRDF_SAMPLING_RES_THETA_H * BRDF_SAMPLING_RES_THETA_D * BRDF_SAMPLING_RES_PHI_D / 2] * GREEN_SCALE;
            double b = brdf[index + BRDF_SAMPLING_RES_THETA_H * BRDF_SAMPLING_RES_THETA_D * BRDF_SAMPLING_RES_PHI_D] * BLUE_SCALE;
            return new clsRGB(r, g, b);
        }

        private int thetaHalfIndex(double thetaHalf)
        {
            if (thetaHalf <= 0.0)
                return 0;

            // Square-root binning, floor(90 * sqrt(thetaHalf / (pi/2))), puts more bins near zero;
            // e.g. pi/8 gives 90 * 0.5 = 45. The result is clamped to 89.
            int retval = (int)Math.Sqrt(thetaHalf / (Math.PI / 2.0) * BRDF_SAMPLING_RES_THETA_H * BRDF_SAMPLING_RES_THETA_H);

            if (retval < 0) retval = 0;
            if (retval >= BRDF_SAMPLING_RES_THETA_H)
                retval = BRDF_SAMPLING_RES_THETA_H - 1;
            return retval;
        }

        private int thetaDiffIndex(double thetaDiff)
        {
            // Linear bins over [0, pi/2), clamped to 0..89; e.g. pi/4 maps to 45.
            int tmp = (int)(thetaDiff / (Math.PI / 2) * BRDF_SAMPLING_RES_THETA_D);
            if (tmp < 0)
                return 0;
            else if (tmp < BRDF_SAMPLING_RES_THETA_D - 1)
                return tmp;
            else
                return BRDF_SAMPLING_RES_THETA_D - 1;
        }

        private int phiDiffIndex(double phiDiff)
        {
            // Negative angles are shifted by pi, folding the circle onto [0, pi) before 180 linear
            // bins; e.g. -pi/2 becomes pi/2, which maps to bin 90.
            if (phiDiff < 0.0)
                phiDiff += Math.PI;
            int tmp = (int)(phiDiff / Math.PI * BRDF_SAMPLING_RES_PHI_D / 2);
            if (tmp < 0)
                return 0;
            else if (tmp < BRDF_SAMPLING_RES_PHI_D / 2 - 1)
                return tmp;
            else
                return BRDF_SAMPLING_RES_PHI_D / 2 - 1;
        }

        //!!!! Half is the direction vector Center between x and z                    !!!!
        private void StandardCoordinates2HalfDiffCoordinates
        (
              double thetaIn,  double phiIn,  double thetaOut, double phiOut,
            ref double thetaHalf, ref double phiHalf,
            ref double thetaDiff, ref double phiDiff
        )
        {
            //compute in vector
            double vIn_sinTheta = Math.Cos(thetaIn);
            // Each direction becomes the vector (sin theta cos phi, sin theta sin phi, cos theta).
            double co = Math.Sin(thetaIn);
            double vIn_cosTheta = co * Math.Cos(phiIn);
            double vIn_sinPhi = co * Math.Sin(phiIn);
            clsVector3D inVector = new clsVector3D(vIn_cosTheta, vIn_sinPhi, vIn_sinTheta);
            inVector = clsVector3D.UnitVector(inVector);

            //compute out vector
            double vOut_sinTheta = Math.Cos(thetaOut);
            co = Math.Sin(thetaOut);
            double vOut_cosTheta = co * Math.Cos(phiOut);
            double vOut_sinPhi = co * Math.Sin(phiOut);
            clsVector3D outVector = new clsVector3D(vOut_cosTheta, vOut_sinPhi, vOut_sinTheta);
            outVector = clsVector3D.UnitVector(outVector);


            //compute Center (vector)
            clsVector3D center = 0.5 * (inVector + outVector);
            center = clsVector3D.UnitVector(center);

            //Angle
            //convert center vector to (theta, phi)
            thetaHalf = Math.Acos(center.Z);
            phiHalf = Math.Atan2(center.Y, center.X);


            //unit vector
            clsVector3D v1 = new clsVector3D(0.0, 1.0, 0.0);
            // Rotating by -phiHalf about z, then by -thetaHalf about y, carries the half vector
            // onto +z; the in vector under the same rotations gives thetaDiff and phiDiff.
            clsVector3D v2 = new clsVector3D(0.0, 0.0, 1.0);

            //rotate the in vector to axis2, then axis1
            clsVector3D rotatedInVector = RotateVector(inVector, v2, -(phiHalf));
            clsVector3D diff = RotateVector(rotatedInVector, v1, -(thetaHalf));

            //convert the rotated in vector (diff) to (phideff, thetadiff)
            thetaDiff = Math.Acos(diff.Z);
            phiDiff = Math.Atan2(diff.Y, diff.X);
        }

        /// <summary>
        /// Rodrigues rotation about a unit axis: v cos a + axis (axis . v)(1 - cos a) + (axis x v)
        /// sin a, where axis * vector yields the dot product.
        /// </summary>
        private clsVector3D RotateVector(clsVector3D vector, clsVector3D axis, double angle)
        {
            clsVector3D retval;
            double costheta = Math.Cos(angle);
            double sintheta = Math.Sin(angle);

            retval = costheta * vector;
            double axisvector = axis * vector;
            axisvector *= (1.0 - costheta);
            retval = retval + axisvector * axis;

            clsVector3D cross = clsVector3D.Cross(axis, vector);
            return retval + sintheta * cross;
        }
    }
}
