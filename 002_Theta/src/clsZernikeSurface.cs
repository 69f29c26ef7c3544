/*
 * Models a surface whose shape is a clsZernike fit evaluated in the surface's local frame. Radius
 * and curvature come from the last entry of the fit's Radius list. The normal is the fit's normal
 * at local x and y divided by MaxR, negated and then turned global. Each intersection routine
 * moves the ray into local coordinates and steps a distance d until the ray's height matches the
 * fit's sag, resetting the step at each sign change of the error. It then returns the result in
 * global coordinates, either through the base conversions, in place with the stored matrices, or
 * with matrices passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    public class clsZernikeSurface: clsOpticalSurface
    {
        // Fields
        private clsZernike zernikeFit;

        // Methods
        #region  Public Constructors

        public clsZernikeSurface(clsCoordinateSystem coordinateSystem, clsZernike zFit)
        {
            Initialize();

            CoordSystem = coordinateSystem;

            UpdateConversionMatrices();

            // Sag, Normal and all intersection routines read this fit.
            this.zernikeFit = zFit;

            Type = opticalSurfaceType.Zernike;

        }
        #endregion Public Constructors
        // Properties

        #region Public Properties

        public clsZernike ZernikeFit
        {
            get
            {
                return this.zernikeFit;
            }
            set
            {
                this.zernikeFit = value;
            }
        }

        #endregion Public Properties
        // Methods

        #region Public Methods

        public override double GetCurvature()
        {
            //get the list of radius
            List<double> r = this.zernikeFit.Radius;

            // The last radius in the fit's list is used; an empty list makes the indexer throw
            // ArgumentOutOfRangeException.
            double radius = r[r.Count - 1];

            double curvature = 0;

            // A zero radius returns curvature 0 instead of dividing by zero; radius 50 gives 0.02,
            // and an infinite radius also gives 0.
            if (radius != 0)
            {
                curvature = 1 / radius;
            }
            

            return curvature;
        }

        public override double GetRadius()
        {
            //get the list of radius
            List<double> r = this.zernikeFit.Radius;

            return r[r.Count - 1];
        }

        /// <summary>
        /// Every Zernike surface reports -1 here; the fit is not consulted.
        /// </summary>
        public override double GetConicConstant()
        {
            //Not avaialble for Zernike surface..?
            return -1;
        }

        /// <summary>
        /// Local x and y are divided by the fit's MaxR before evaluation, so with MaxR 10 a point
        /// at local x = 5 is evaluated at 0.5.
        /// </summary>
        public override clsVector3D Normal(clsPoint3D globalPoint)
        {
            //convert to local
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint);

            //normal coordinates are the same as the coordinates in the local coordinate system

            //normalize the point to fit into the unit circle
            clsPoint2D pointToEval = new clsPoint2D(localPoint.X / this.zernikeFit.MaxR, localPoint.Y / this.zernikeFit.MaxR);

            //return the normal from the zernike fit
            clsVector3D localNormal = this.zernikeFit.Normal(pointToEval);

            //invert the normal
            localNormal = clsVector3D.ScalarMultiply(-1, localNormal);


            clsVector3D globalNormal = ConvertLocal2Global(localNormal);

            return globalNormal;
        }

        public override double Sag(clsPoint2D globalPoint)
        {
            // The 2D point is placed at global z 0, then converted into the local frame.
            clsPoint3D globalPoint3D = new clsPoint3D(globalPoint.X, globalPoint.Y, 0);
            //get local point
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint3D);

            // Unlike Normal, the local x and y go to GetSag without being divided by MaxR.
            return this.zernikeFit.GetSag(localPoint.X, localPoint.Y);
        }

        public override clsRay Intersect(clsRay inRayGlobal)
        {
            // Stopwatch marks record timing only.
            clsStopWatch swTotal = new clsStopWatch();
            swTotal.Mark();

            clsRay inRay = ConvertGlobal2Local(inRayGlobal);

            // The check needs the dot product to be exactly 1, so a ray only slightly off this
            // axis takes the iterative branch instead.
            if (clsVector3D.Dot(inRay.Trajectory,this.CoordSystem.V3) == 1)
            {
                swTotal.Mark();
                //it is going straight forward
                double sag = this.zernikeFit.GetSag(inRay.Origin.X, inRay.Origin.Y);
                // Length is the fit's sag minus the origin's local z, and it is stored on the
                // caller's global ray.
                inRayGlobal.Length = sag - inRay.Origin.Z;
                // In this branch the caller's own ray object is returned, with no conversion back
                // from local.
                inRay = inRayGlobal;

                swTotal.Mark();
            }
            else
            {
                //first approximation
                double sag = this.zernikeFit.GetSag(inRay.Origin.X, inRay.Origin.Y);
                // The starting guess is the height difference between surface and origin at the
                // origin's x and y, over the ray's z direction; d then steps by the sign of
                // Trajectory.Z, so rays travelling +z or -z both close in.
                double d = (sag - inRay.Origin.Z) / inRay.Trajectory.Z;

                // Local x and y of the point the ray reaches after distance d.
                double p1 = inRay.Origin.X + d * inRay.Trajectory.X;
                double p2 = inRay.Origin.Y + d * inRay.Trajectory.Y;

                // The error is the surface height minus the ray's height at d; for a fit with sag
                // 1 everywhere, origin z 0 and trajectory (0.6, 0, 0.8), d is 1.25, the ray's z is
                // 1, and the loop is skipped.
                double error = this.zernikeFit.GetSag(p1, p2) - (inRay.Origin.Z + d * inRay.Trajectory.Z);

                // The first step is half the size of the first error.
                double step = 0.5 * Math.Abs(error);

                bool increase = false;
                if (error > 0)
                {
                    increase = true;
                }

                // The loop ends only when the error's magnitude is at most 1e-9. A Trajectory.Z of
                // zero has already made d infinite or NaN in the first guess.
                while (Math.Abs(error) > 1E-9)
                {
                    if (increase)
                    {
                        // Scaling the step by the sign of Trajectory.Z makes moving toward
                        // positive error mean raising the ray's z, whether the ray travels along
                        // +z or -z.
                        d += Math.Sign(inRay.Trajectory.Z) * step;
                    }
                    else
                    {
                        d -= Math.Sign(inRay.Trajectory.Z) * step;
                    }
                    p1 = inRay.Origin.X + d * inRay.Trajectory.X;
                    p2 = inRay.Origin.Y + d * inRay.Trajectory.Y;

                    error = this.zernikeFit.GetSag(p1, p2) - (inRay.Origin.Z + d * inRay.Trajectory.Z);

                    // A sign change shows the ray's height has passed the surface; the step resets
                    // to half the new error and the direction reverses.
                    if (increase && error < 0)
                    {
                        step = -0.5 * error;
                        increase = false;
                    }

                    // Both checks run on every pass; after the one above reverses direction, this
                    // one cannot fire in the same pass because the error has the opposite sign.
                    if (!increase && error > 0)
                    {
                        step = 0.5 * error;
                        increase = true;
                    }
                }

                //set our ray length
                inRay.Length = d;

                // The length is set on the local ray, which is then converted back to global and
                // returned.
                inRay = ConvertLocal2Global(inRay);

                swTotal.Mark();

            }


            return inRay;
        }

        /// <summary>
        /// Does the same search as Intersect, but rewrites the caller's ray in place instead of
        /// using the conversion methods. Its origin and trajectory hold local coordinates until the
        /// final block maps them back with dLocal2Global. The length is measured along the local
        /// trajectory.
        /// </summary>
        public override void Intersect2(ref clsRay inRayGlobal, clsStopWatch timer)
        {
            timer.Mark();
            //convert into local using
            double x;
            double y;
            double z;

            x = inRayGlobal.Origin.X;
            y = inRayGlobal.Origin.Y;
            z = inRayGlobal.Origin.Z;
            // Points use the 3x4 matrix including the translation column; x, y and z are saved
            // first because each new coordinate needs all three old values.
            inRayGlobal.Origin.X = dGlobal2Local[0, 0] * x + dGlobal2Local[0, 1] * y + dGlobal2Local[0, 2] * z + dGlobal2Local[0, 3];
            inRayGlobal.Origin.Y = dGlobal2Local[1, 0] * x + dGlobal2Local[1, 1] * y + dGlobal2Local[1, 2] * z + dGlobal2Local[1, 3];
            inRayGlobal.Origin.Z = dGlobal2Local[2, 0] * x + dGlobal2Local[2, 1] * y + dGlobal2Local[2, 2] * z + dGlobal2Local[2, 3];

            x = inRayGlobal.Trajectory.X;
            y = inRayGlobal.Trajectory.Y;
            z = inRayGlobal.Trajectory.Z;
            // Directions use only the 3x3 part, since a translation does not move a direction.
            inRayGlobal.Trajectory.X = dGlobal2Local[0, 0] * x + dGlobal2Local[0, 1] * y + dGlobal2Local[0, 2] * z;
            inRayGlobal.Trajectory.Y = dGlobal2Local[1, 0] * x + dGlobal2Local[1, 1] * y + dGlobal2Local[1, 2] * z;
            inRayGlobal.Trajectory.Z = dGlobal2Local[2, 0] * x + dGlobal2Local[2, 1] * y + dGlobal2Local[2, 2] * z;

            // Here the trajectory is already in local coordinates, and it is compared with
            // CoordSystem.V3 as in Intersect.
            if (clsVector3D.Dot(inRayGlobal.Trajectory, this.CoordSystem.V3) == 1)
            {
                //it is going straight forward
                double sag = this.zernikeFit.GetSag(inRayGlobal.Origin.X, inRayGlobal.Origin.Y);
                inRayGlobal.Length = sag - inRayGlobal.Origin.Z;
            }
            else
            {
                //first approximation
                double sag = this.zernikeFit.GetSag(inRayGlobal.Origin.X, inRayGlobal.Origin.Y);
                // Same first guess and stepping search as Intersect, using the ray's now-local
                // values.
                double d = (sag - inRayGlobal.Origin.Z) / inRayGlobal.Trajectory.Z;

                double p1 = inRayGlobal.Origin.X + d * inRayGlobal.Trajectory.X;
                double p2 = inRayGlobal.Origin.Y + d * inRayGlobal.Trajectory.Y;

                double error = this.zernikeFit.GetSag(p1, p2) - (inRayGlobal.Origin.Z + d * inRayGlobal.Trajectory.Z);

                double step = 0.5 * Math.Abs(error);

                bool increase = false;
                if (error > 0)
                {
                    increase = true;
                }

                while (Math.Abs(error) > 1E-9)
                {
                    if (increase)
                    {
                        d += Math.Sign(inRayGlobal.Trajectory.Z) * step;
                    }
                    else
                    {
                        d -= Math.Sign(inRayGlobal.Trajectory.Z) * step;
                    }
                    p1 = inRayGlobal.Origin.X + d * inRayGlobal.Trajectory.X;
                    p2 = inRayGlobal.Origin.Y + d * inRayGlobal.Trajectory.Y;

                    error = this.zernikeFit.GetSag(p1, p2) - (inRayGlobal.Origin.Z + d * inRayGlobal.Trajectory.Z);

                    if (increase && error < 0)
                    {
                        step = -0.5 * error;
                        increase = false;
                    }

                    if (!increase && error > 0)
                    {
                        step = 0.5 * error;
                        increase = true;
                    }
                }

                //set our ray length
                inRayGlobal.Length = d;
            }
            
            // Converts the origin and trajectory back with dLocal2Global; Length is not touched by
            // this transform.
            x = inRayGlobal.Origin.X;
            y = inRayGlobal.Origin.Y;
            z = inRayGlobal.Origin.Z;
            inRayGlobal.Origin.X = dLocal2Global[0, 0] * x + dLocal2Global[0, 1] * y + dLocal2Global[0, 2] * z + dLocal2Global[0, 3];
            inRayGlobal.Origin.Y = dLocal2Global[1, 0] * x + dLocal2Global[1, 1] * y + dLocal2Global[1, 2] * z + dLocal2Global[1, 3];
            inRayGlobal.Origin.Z = dLocal2Global[2, 0] * x + dLocal2Global[2, 1] * y + dLocal2Global[2, 2] * z + dLocal2Global[2, 3];

            x = inRayGlobal.Trajectory.X;
            y = inRayGlobal.Trajectory.Y;
            z = inRayGlobal.Trajectory.Z;
            inRayGlobal.Trajectory.X = dLocal2Global[0, 0] * x + dLocal2Global[0, 1] * y + dLocal2Global[0, 2] * z;
            inRayGlobal.Trajectory.Y = dLocal2Global[1, 0] * x + dLocal2Global[1, 1] * y + dLocal2Global[1, 2] * z;
            inRayGlobal.Trajectory.Z = dLocal2Global[2, 0] * x + dLocal2Global[2, 1] * y + dLocal2Global[2, 2] * z;

            timer.Mark();
        }

        /// <summary>
        /// Works like the ref overload but on the CurrentRay property, so that ray must be set
        /// before the call and is overwritten in place.
        /// </summary>
        public override void Intersect2()
        {
            //convert into local using
            double x;
            double y;
            double z;

            // The old components are saved before the assignments because each new coordinate
            // needs all three.
            x = CurrentRay.Origin.X;
            y = CurrentRay.Origin.Y;
            z =CurrentRay.Origin.Z;
            CurrentRay.Origin.X = dGlobal2Local[0, 0] * x + dGlobal2Local[0, 1] * y + dGlobal2Local[0, 2] * z + dGlobal2Local[0, 3];
            CurrentRay.Origin.Y = dGlobal2Local[1, 0] * x + dGlobal2Local[1, 1] * y + dGlobal2Local[1, 2] * z + dGlobal2Local[1, 3];
            CurrentRay.Origin.Z = dGlobal2Local[2, 0] * x + dGlobal2Local[2, 1] * y + dGlobal2Local[2, 2] * z + dGlobal2Local[2, 3];

            x = CurrentRay.Trajectory.X;
            y = CurrentRay.Trajectory.Y;
            z = CurrentRay.Trajectory.Z;
            CurrentRay.Trajectory.X = dGlobal2Local[0, 0] * x + dGlobal2Local[0, 1] * y + dGlobal2Local[0, 2] * z;
            CurrentRay.Trajectory.Y = dGlobal2Local[1, 0] * x + dGlobal2Local[1, 1] * y + dGlobal2Local[1, 2] * z;
            CurrentRay.Trajectory.Z = dGlobal2Local[2, 0] * x + dGlobal2Local[2, 1] * y + dGlobal2Local[2, 2] * z;

            // The straight-ahead test again requires an exact dot product of 1 with
            // CoordSystem.V3.
            if (clsVector3D.Dot(CurrentRay.Trajectory, this.CoordSystem.V3) == 1)
            {
                //it is going straight forward
                double sag = this.zernikeFit.GetSag(CurrentRay.Origin.X, CurrentRay.Origin.Y);
                CurrentRay.Length = sag - CurrentRay.Origin.Z;
            }
            else
            {
                //first approximation
                double sag = this.zernikeFit.GetSag(CurrentRay.Origin.X, CurrentRay.Origin.Y);
                // First guess: local height difference over Trajectory.Z, refined by the loop
                // below as in Intersect.
                double d = (sag - CurrentRay.Origin.Z) / CurrentRay.Trajectory.Z;

                double p1 = CurrentRay.Origin.X + d * CurrentRay.Trajectory.X;
                double p2 = CurrentRay.Origin.Y + d * CurrentRay.Trajectory.Y;

                double error = this.zernikeFit.GetSag(p1, p2) - (CurrentRay.Origin.Z + d * CurrentRay.Trajectory.Z);

                double step = 0.5 * Math.Abs(error);

                bool increase = false;
                if (error > 0)
                {
                    increase = true;
                }

                while (Math.Abs(error) > 1E-9)
                {
                    if (increase)
                    {
                        d += Math.Sign(CurrentRay.Trajectory.Z) * step;
                    }
                    else
                    {
                        d -= Math.Sign(CurrentRay.Trajectory.Z) * step;
                    }
                    p1 = CurrentRay.Origin.X + d * CurrentRay.Trajectory.X;
                    p2 = CurrentRay.Origin.Y + d * CurrentRay.Trajectory.Y;

                    error = this.zernikeFit.GetSag(p1, p2) - (CurrentRay.Origin.Z + d * CurrentRay.Trajectory.Z);

                    if (increase && error < 0)
                    {
                        step = -0.5 * error;
                        increase = false;
                    }

                    if (!increase && error > 0)
                    {
                        step = 0.5 * error;
                        increase = true;
                    }
                }

                //set our ray length
                CurrentRay.Length = d;
            }

            // Back to global with dLocal2Global; after this CurrentRay holds a global origin and
            // trajectory with a local-frame length.
            x = CurrentRay.Origin.X;
            y = CurrentRay.Origin.Y;
            z = CurrentRay.Origin.Z;
            CurrentRay.Origin.X = dLocal2Global[0, 0] * x + dLocal2Global[0, 1] * y + dLocal2Global[0, 2] * z + dLocal2Global[0, 3];
            CurrentRay.Origin.Y = dLocal2Global[1, 0] * x + dLocal2Global[1, 1] * y + dLocal2Global[1, 2] * z + dLocal2Global[1, 3];
            CurrentRay.Origin.Z = dLocal2Global[2, 0] * x + dLocal2Global[2, 1] * y + dLocal2Global[2, 2] * z + dLocal2Global[2, 3];

            x = CurrentRay.Trajectory.X;
            y = CurrentRay.Trajectory.Y;
            z = CurrentRay.Trajectory.Z;
            CurrentRay.Trajectory.X = dLocal2Global[0, 0] * x + dLocal2Global[0, 1] * y + dLocal2Global[0, 2] * z;
            CurrentRay.Trajectory.Y = dLocal2Global[1, 0] * x + dLocal2Global[1, 1] * y + dLocal2Global[1, 2] * z;
            CurrentRay.Trajectory.Z = dLocal2Global[2, 0] * x + dLocal2Global[2, 1] * y + dLocal2Global[2, 2] * z;

        }

        /// <summary>
        /// Static form that uses no instance state: the fit and both conversion matrices are passed
        /// in. The timer is marked at the start and at the end.
        /// </summary>
        public static void Intersect(clsZernike zfit, double[,] global2local, double[,] local2global, clsRay inRayGlobal, clsStopWatch timer )
        {
            timer.Mark();
            //convert into local using
            double x;
            double y;
            double z;

            x = inRayGlobal.Origin.X;
            y = inRayGlobal.Origin.Y;
            z = inRayGlobal.Origin.Z;
            // Same in-place affine transform as Intersect2, using the matrix passed as
            // global2local.
            inRayGlobal.Origin.X = global2local[0, 0] * x + global2local[0, 1] * y + global2local[0, 2] * z + global2local[0, 3];
            inRayGlobal.Origin.Y = global2local[1, 0] * x + global2local[1, 1] * y + global2local[1, 2] * z + global2local[1, 3];
            inRayGlobal.Origin.Z = global2local[2, 0] * x + global2local[2, 1] * y + global2local[2, 2] * z + global2local[2, 3];

            x = inRayGlobal.Trajectory.X;
            y = inRayGlobal.Trajectory.Y;
            z = inRayGlobal.Trajectory.Z;
            inRayGlobal.Trajectory.X = global2local[0, 0] * x + global2local[0, 1] * y + global2local[0, 2] * z;
            inRayGlobal.Trajectory.Y = global2local[1, 0] * x + global2local[1, 1] * y + global2local[1, 2] * z;
            inRayGlobal.Trajectory.Z = global2local[2, 0] * x + global2local[2, 1] * y + global2local[2, 2] * z;

            // Dotting with (0, 0, 1) just reads Trajectory.Z, so this branch runs only when the
            // local trajectory's z component is exactly 1.
            if (clsVector3D.Dot(inRayGlobal.Trajectory, new clsVector3D(0, 0, 1)) == 1)
            {
                //it is going straight forward
                double sag = zfit.GetSag(inRayGlobal.Origin.X, inRayGlobal.Origin.Y);
                inRayGlobal.Length = sag - inRayGlobal.Origin.Z;
            }
            else
            {
                //first approximation
                double sag = zfit.GetSag(inRayGlobal.Origin.X, inRayGlobal.Origin.Y);
                // Same first guess as the instance methods: the sag at the origin's x and y, minus
                // the origin's z, over Trajectory.Z.
                double d = (sag - inRayGlobal.Origin.Z) / inRayGlobal.Trajectory.Z;

                double p1 = inRayGlobal.Origin.X + d * inRayGlobal.Trajectory.X;
                double p2 = inRayGlobal.Origin.Y + d * inRayGlobal.Trajectory.Y;

                double error =zfit.GetSag(p1, p2) - (inRayGlobal.Origin.Z + d * inRayGlobal.Trajectory.Z);

                double step = 0.5 * Math.Abs(error);

                bool increase = false;
                if (error > 0)
                {
                    increase = true;
                }

                // Same stepping search: move d by step, recompute the error, and on a sign change
                // reset the step to half the new error and reverse direction.
                while (Math.Abs(error) > 1E-9)
                {
                    if (increase)
                    {
                        d += Math.Sign(inRayGlobal.Trajectory.Z) * step;
                    }
                    else
                    {
                        d -= Math.Sign(inRayGlobal.Trajectory.Z) * step;
                    }
                    p1 = inRayGlobal.Origin.X + d * inRayGlobal.Trajectory.X;
                    p2 = inRayGlobal.Origin.Y + d * inRayGlobal.Trajectory.Y;

                    error = zfit.GetSag(p1, p2) - (inRayGlobal.Origin.Z + d * inRayGlobal.Trajectory.Z);

                    if (increase && error < 0)
                    {
                        step = -0.5 * error;
                        increase = false;
                    }

                    if (!increase && error > 0)
                    {
                        step = 0.5 * error;
                        increase = true;
                    }
                }

                //set our ray length
                inRayGlobal.Length = d;
            }

            // The ray is mapped back to global with local2global, so the caller's object ends in
            // global coordinates.
            x = inRayGlobal.Origin.X;
            y = inRayGlobal.Origin.Y;
            z = inRayGlobal.Origin.Z;
            inRayGlobal.Origin.X = local2global[0, 0] * x + local2global[0, 1] * y + local2global[0, 2] * z + local2global[0, 3];
            inRayGlobal.Origin.Y = local2global[1, 0] * x + local2global[1, 1] * y + local2global[1, 2] * z + local2global[1, 3];
            inRayGlobal.Origin.Z = local2global[2, 0] * x + local2global[2, 1] * y + local2global[2, 2] * z + local2global[2, 3];

            x = inRayGlobal.Trajectory.X;
            y = inRayGlobal.Trajectory.Y;
            z = inRayGlobal.Trajectory.Z;
            inRayGlobal.Trajectory.X = local2global[0, 0] * x + local2global[0, 1] * y + local2global[0, 2] * z;
            inRayGlobal.Trajectory.Y = local2global[1, 0] * x + local2global[1, 1] * y + local2global[1, 2] * z;
            inRayGlobal.Trajectory.Z = local2global[2, 0] * x + local2global[2, 1] * y + local2global[2, 2] * z;

            timer.Mark();
        }
        #endregion Public Methods

    }
}
