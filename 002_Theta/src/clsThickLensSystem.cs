/*
 * Runs paraxial traces of height y and reduced angle nu = n·u through a stack of spherical
 * surfaces, then derives first-order lens data. Surfaces are numbered 1 … nsurfs: curvature[i] and
 * minusPhi[i] belong to surface i, while index[i] and thickness[i] belong to the space after it.
 * Slot 0 is object space, so indices needs nsurfs + 1 entries. The gaps thickness[0] and
 * thickness[nsurfs] hold the object and image distances, which CalculateLensParameters fills by
 * running SetImageDistance, then SetObjectDistance.
 */
using System;

namespace Theta
{
    public class clsThickLensSystem
    {
        private double[] radius;
        private double[] curvature;
        private double[] index;
        private double[] thickness;
        private double[] minusPhi;
        private double[] t_n;
        private double[] ya;

        private double[] nua;
        private double[] ua;

        private double[] yb;
        private double[] nub;
        private double[] ub;

        private int nsurfs;

        /// <summary>
        /// First-order results, set only by CalculateLensParameters.
        /// </summary>
        double f, fRprime, fF, phi, dprime, d, zPN, BFD, FFD;

        public clsThickLensSystem(double[] surfaces,  double[] thicknesses, double[] indices, bool isRadii)
        {
            nsurfs = surfaces.Length;
            radius = new double[surfaces.Length + 1];
            curvature = new double[surfaces.Length+1];
            index = new double[indices.Length];
            thickness = new double[thicknesses.Length+2];

            // Local vertex radii and curvatures
            for (int i = 0; i < surfaces.Length; i++)
            {
                // Either radii or curvatures come in. An infinite radius keeps curvature 0, and
                // zero curvature gets an infinite radius; both mark a flat surface.
                if( isRadii )
                {
                    radius[i + 1] = surfaces[i];
                    if (!double.IsInfinity(radius[i + 1]))
                        curvature[i + 1] = 1.0 / radius[i + 1];
                }
                else
                {
                    curvature[i + 1] = surfaces[i];
                    if (curvature[i + 1] == 0)
                        radius[i + 1] = double.PositiveInfinity;
                }
            }

            // Input gaps shift up by one so that thickness[i] is the gap after surface i. With
            // nsurfs − 1 inputs, slots 0 and nsurfs stay free for the object and image distances.
            for (int i = 0; i < thicknesses.Length; i++)
                thickness[i+1] = thicknesses[i];
                
            // Surface indices
            for (int i = 0; i < indices.Length; i++)
                index[i] = indices[i];
            
            // Minus 2 nd-degree term of surface sag
            minusPhi = new double[surfaces.Length + 1];
            for (int i = 1; i < minusPhi.Length; i++)
            {
                // (n before − n after)·c: glass of 1.5 after air with c = 0.01 gives (1 −
                // 1.5)·0.01 = −0.005.
                minusPhi[i] = (index[i - 1] - index[i]) * curvature[i];
            }
            
            // Reduced thicknesses
            t_n = new double[thickness.Length];
            // Reduced gaps t/n for interior spaces only; t_n[0] and t_n[nsurfs] stay 0 until an
            // object or image distance is set.
            for (int i = 1; i < thickness.Length-1; i++)
                t_n[i] = thickness[i] / index[i];

            // Arrays for forward tracing
            ya = new double[surfaces.Length + 2];
            nua = new double[surfaces.Length + 1];
            ua = new double[surfaces.Length + 1];

            // Arrays for backwards tracing
            yb = new double[surfaces.Length + 2];
            nub = new double[surfaces.Length + 1];
            ub = new double[surfaces.Length + 1];
        }

        public double[] Radius { get => radius;  }
        public double[] Curvature { get => curvature; }
        public double[] Thickness { get => thickness; }
        public double[] Index { get => index; }
        public double[] MinusPhi { get => minusPhi; }
        public double[] T_n { get => t_n; }
        public double[] Ya { get => ya;  }
        public double[] Nua { get => nua; }
        public double[] Ua { get => ua; }
        public double[] Yb { get => yb; }
        public double[] Nub { get => nub; }
        public double[] Ub { get => ub; }

        /// <summary>
        /// Applies refraction, then transfer, at each surface. nu gains y·minusPhi, e.g. y = 1 and
        /// minusPhi = −0.005 give nu = −0.005 from 0. The next height then adds t_n·nu.
        /// </summary>
        public void TraceForward(double y1, double nu1)
        {
            ya[1] = y1;  // input, set value at surface 1
            nua[0] = nu1; // input
            for (int i = 1; i <= nsurfs ; i++)
            {
                // See Malacara, Optical Shop Testing, Chapter 2.
                nua[i] = nua[i-1] + ya[i] * minusPhi[i];
                ua[i] = nua[i] / index[i]; // u = nu/n
                ya[i + 1] = ya[i] + t_n[i] * nua[i];
            }
        }

        /// <summary>
        /// Runs the same relations in reverse from surface nsurfs, undoing refraction and then
        /// transfer, down to yb[0] on the object plane.
        /// </summary>
        public void TraceBackward(double yk, double nuk)
        {
            yb[nsurfs] = yk;
            nub[nsurfs] = nuk;
            for(int i=nsurfs; i>=1; i--)
            {
                // See Malacara, Optical Shop Testing, Chapter 2.
                nub[i-1] = nub[i] - yb[i] * minusPhi[i];
                ub[i-1] = nub[i-1] / index[i-1];
                yb[i-1] = yb[i] - t_n[i-1] * nub[i-1];
            }
        }

        public void SetImageDistance(double y1, double nu1)
        {
            TraceForward(y1, nu1);
            // t/n = −y/nu brings the height after the last surface to zero: y = 1 and nu = −0.1
            // give t_n = 10. The first trace never reads t_n[nsurfs], so its y and nu are final;
            // the second fills ya[nsurfs + 1] with the new gap.
            t_n[nsurfs] = -ya[nsurfs] / nua[nsurfs];
            thickness[nsurfs] = t_n[nsurfs] * index[nsurfs];
            TraceForward(y1, nu1);
        }

        public void SetObjectDistance(double yk, double nuk)
        {
            TraceBackward(yk, nuk);
            // With t_n[0] = yb[1]/nub[0], the second trace makes yb[0] = yb[1] − t_n[0]·nub[0]
            // equal 0.
            t_n[0] = yb[1] / nub[0];
            thickness[0] = t_n[0] * index[0];
            TraceBackward(yk, nuk);
        }
        
        public void CalculateLensParameters()
        {
            // A ray at height 1 parallel to the axis: where it crosses the axis gives the back
            // focal distance, and −1/u' gives the rear focal length.
            SetImageDistance(1, 0); 
            BFD = thickness[nsurfs];
            fRprime = -ya[1] / ua[nsurfs];
            dprime = BFD - fRprime;
            // Dividing by the image-space index gives the effective focal length. In air on both
            // sides fF = −f and zPN = 0, and f = 100 gives phi = 0.01.
            f = fRprime / index[nsurfs];
            phi = 1.0 / f;
            
            fF = -index[0] * f;
            zPN = fF + fRprime; 

            // A ray leaving parallel at height 1 is traced back to find the front focus relative
            // to the first surface.
            SetObjectDistance(1, 0);
            FFD =  -thickness[0]; // relative to S, not F
            d = FFD - fF;
                         
        }



    }


}
