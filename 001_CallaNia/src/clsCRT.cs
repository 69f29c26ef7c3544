/*
 * Models a back surface whose depth is set piecewise by radius: a spherical central zone, a cubic
 * blend out to a depth offset, a straight landing slope and two outer bands. The depth and the
 * angle are each held as a pair. Sag blends each pair by the squared cosine of the angle between a
 * point's meridian and the rotation, then passes the blended values to GetCRTProfile for the
 * radial shape. The OverallDiameter setter moves the outer band limits, the Delta8Axis setter also
 * sets the rotation, and Copy depends on the order of those side effects. FluoresceinMap fits the
 * lens sag with Zernike terms and maps the scaled difference from the stored corneal fit.
 */
using System;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace CallaNia
{
   public class clsCRT : clsPosteriorSurface
   {

      #region Member Variables


      /// <summary>
      /// Radius of the central sphere; it is zero after the Type-only constructor, which gives NaN
      /// sag for any r above zero until it is set.
      /// </summary>
      private double baseCurve;
      /// <summary>
      /// Pair blended in Sag: element 1 is reached on the rotation meridian and element 0 at right
      /// angles to it; GetCRTProfile adds 0.001 times the blended value, so 525 adds 0.525.
      /// </summary>
      private double[] returnZoneDepth;
      /// <summary>
      /// Pair in degrees, blended like the depth pair and turned into a slope with tan in
      /// GetCRTProfile.
      /// </summary>
      private double[] landingZoneAngle;
      /// <summary>
      /// Full diameters; GetCRTProfile compares the radius with half of each, so with the defaults
      /// the bands end at r = 3, 4, 4.962, 5.20788 and 5.25.
      /// </summary>
      private double baseCurveDiameter;
      private double rzdDiameter;
      private double lzaDiameter;
      private double edgeReturnDiameter;
      /// <summary>
      /// Meridian in degrees where the element-1 values apply fully; Sag converts it to radians.
      /// </summary>
      private double rotation;
      private double delta8;
      private double delta8Axis;
      private double overallDiameter;

      private double lensPower;
     
      
      #endregion


      #region Construction and destruction

      public clsCRT(double BC, double RZD, double LZA)
      {
         // The same depth and angle go into both elements, so the surface has no meridian
         // dependence.
         HandleCRTConstruction(BC, new double[] { RZD, RZD }, new double[] { LZA, LZA }, backSurfaceType.CRT);
      }

      public clsCRT(backSurfaceType CRTDesign)
      {
         // Starts with base curve 0 and zeroed pairs, to be filled in through the properties, as
         // Copy does.
         HandleCRTConstruction(0, new double[2], new double[2], CRTDesign);
      }

      public clsCRT(double BC, double[] RZD, double[] LZA, backSurfaceType CRTDesign)
      {
         HandleCRTConstruction(BC, RZD, LZA, CRTDesign);
      }

      /// <summary>
      /// Copies the first two elements of each input into new arrays, so later edits to the
      /// caller's arrays do not reach this surface; an input shorter than two elements throws
      /// IndexOutOfRangeException. Every constructor ends here, so each surface starts with these
      /// zone diameters, a rotation of 90, lens power 0.5 and the blue tint.
      /// </summary>
      private void HandleCRTConstruction(double BC, double[] RZD, double[] LZA, backSurfaceType CRTDesign)
      {
         Type = CRTDesign;

         baseCurve = BC;
         returnZoneDepth = new double[] { RZD[0], RZD[1] };
         landingZoneAngle = new double[] { LZA[0], LZA[1] };

         baseCurveDiameter = 6;
         rzdDiameter = 8;
         lzaDiameter = 9.924;
         edgeReturnDiameter = 10.41576;
         overallDiameter = 10.5;
         rotation = 90;
         lensPower = 0.5;
         Tint = lensTintType.Blue;
      }


      #endregion


      #region Properties

      public double LensPower
      {
         get { return lensPower; }
         set { lensPower = value; }
      }

      public override double OverallDiameter
      {
         get
         {
            return overallDiameter;
         }
         set
         {
            // Keeps the edge band width fixed when the diameter changes. With the defaults the
            // delta is 10.5 - 10.41576 = 0.08424, so setting 11.0 moves the edge return to
            // 10.91576. The landing zone diameter moves by the same amount as the overall
            // diameter.
            double delta = overallDiameter - edgeReturnDiameter;
            double change = value - overallDiameter;
            overallDiameter = value;
            edgeReturnDiameter = overallDiameter - delta;
            lzaDiameter += change;
         }
      }

      public double Delta8
      {
         get { return delta8; }
         set { delta8 = value; }
      }

      public double Delta8Axis
      {
         get { return delta8Axis; }
         // Wraps by one turn only: 370 becomes 10 and -30 becomes 330, but 725 becomes 365. It
         // also overwrites Rotation, so the two stay equal unless Rotation is set afterwards.
         set
         {
            delta8Axis = value;
            if (delta8Axis >= 360)
            {
               delta8Axis -= 360;
            }
            if (delta8Axis < 0)
            {
               delta8Axis += 360;
            }
            rotation = delta8Axis;
         }
      }

      public double Rotation
      {
         get { return rotation; }
         set { rotation = value; }
      }

      public double EdgeReturnDiameter
      {
         get { return edgeReturnDiameter; }
         set { edgeReturnDiameter = value; }
      }

      public double LZADiameter
      {
         get { return lzaDiameter; }
         set { lzaDiameter = value; }
      }

      public double RZDDiameter
      {
         get { return rzdDiameter; }
         set { rzdDiameter = value; }
      }

      public double BaseCurveDiameter
      {
         get { return baseCurveDiameter; }
         set { baseCurveDiameter = value; }
      }

      public double BaseCurve
      {
         get { return baseCurve; }
         set { baseCurve = value; }
      }

      /// <summary>
      /// The getter hands out the live array, so writing into it changes this surface's sag; Copy
      /// fills the copy's pairs this way.
      /// </summary>
      public double[] ReturnZoneDepth
      {
         get { return returnZoneDepth; }
         set { returnZoneDepth = value; }
      }

      public double[] LandingZoneAngle
      {
         get { return landingZoneAngle; }
         set { landingZoneAngle = value; }
      }

      #endregion


      #region Methods


      /// <summary>
      /// Builds a separate surface: the scalar settings are copied, the pairs and radial profiles
      /// get new arrays, and the corneal fit, image, fluorescein fit and map are assigned directly,
      /// so the map array and image object are shared.
      /// </summary>
      public override clsPosteriorSurface Copy()
      {
         clsCRT crt = new clsCRT(Type);

         // OverallDiameter is set first through its setter, because the setter changes
         // LZADiameter and EdgeReturnDiameter; those are then assigned from the source.
         crt.OverallDiameter = overallDiameter;
         crt.BaseCurve = baseCurve;
         crt.BaseCurveDiameter = baseCurveDiameter;
         crt.RZDDiameter = rzdDiameter;
         crt.LZADiameter = lzaDiameter;
         crt.EdgeReturnDiameter = edgeReturnDiameter;
         // Delta8Axis also writes rotation, so Rotation is assigned after it, and the copy keeps
         // the source's rotation when the two differ.
         crt.Delta8 = delta8;
         crt.Delta8Axis = delta8Axis;         
         crt.Rotation = rotation;
         crt.LensPower = lensPower;

         // The copy's pairs come from the Type constructor with two elements each, and the values
         // are copied into them element by element.
         for (int n = 0; n < returnZoneDepth.Length; n++)
         {
            crt.ReturnZoneDepth[n] = returnZoneDepth[n];
         }
         for (int n = 0; n < landingZoneAngle.Length; n++)
         {
            crt.LandingZoneAngle[n] = landingZoneAngle[n];
         }

         crt.Type = Type;
         crt.CornealFit = CornealFit;
         crt.FluoresceinImage = FluoresceinImage;
         crt.FluorFit = FluorFit;
         crt.FluorMap = FluorMap;
         
         // The vertical profile is taken to have the same length as the horizontal one; null
         // entries stay null in the copy.
         if (RadialHProfile != null)
         {
            int n = RadialHProfile.Length;
            crt.RadialHProfile = new Theta.clsPoint2D[n];
            crt.RadialVProfile = new Theta.clsPoint2D[n];
            for (int o = 0; o < n; o++)
            {
               if (RadialHProfile[o] != null)
               {
                  crt.RadialHProfile[o] = new Theta.clsPoint2D(RadialHProfile[o].X, RadialHProfile[o].Y);
               }
               if (RadialVProfile[o] != null)
               {
                  crt.RadialVProfile[o] = new Theta.clsPoint2D(RadialVProfile[o].X, RadialVProfile[o].Y);
               }
            }
         }

         return crt;
      }

      

      /// <summary>
      /// Wraps the point in a one-element array and uses the array overload, so both overloads give
      /// the same value.
      /// </summary>
      public override double Sag(Theta.clsPolarPoint2D point)
      {
         Theta.clsPolarPoint2D[] pp = new Theta.clsPolarPoint2D[1];
         pp[0] = new Theta.clsPolarPoint2D(point.R, point.Theta);

         double value = Sag(pp)[0];

         return value;
      }

      public override double[] Sag(Theta.clsPolarPoint2D[] points)
      {

         int Num = points.Length;
         double[] sag = new double[Num];

         for (int n = 0; n < Num; n++)
         {
            // These fixed offsets apply to every point and every type before any blending.
            double returnSag = -25;
            double landingArc = -1;

            double adjustedReturnZoneDepth = returnZoneDepth[0] + returnSag;
            double adjustedLandingArc = landingZoneAngle[0] + landingArc;
            
            // Worked case with returnZoneDepth {500, 550}: on the rotation meridian cos² is 1 and
            // the depth is 550 - 25 = 525; 90 degrees away it is 500 - 25 = 475; 45 degrees away
            // it is 475 + 50 * 0.5 = 500.
            double rotationRadians = Math.PI * rotation / 180;
            double arg = (points[n].Theta - rotationRadians);
            double magarg = Math.Cos(arg);
            magarg *= magarg;

            
            // Types other than the three listed keep the element-0 values at every angle.
            switch (Type)
            {
               case backSurfaceType.CRTDualAxis:
               case backSurfaceType.CRT:
                  adjustedReturnZoneDepth += (returnZoneDepth[1] - returnZoneDepth[0]) * magarg;
                  adjustedLandingArc += (landingZoneAngle[1] - landingZoneAngle[0]) * magarg;
                  break;
               case backSurfaceType.CRTSingleAxis:
                  // The plain difference is used without wrapping, so a point at 350 degrees with
                  // rotation 10 keeps the element-0 values.
                  if (Math.Abs(points[n].ThetaDeg - rotation) <= 90.0)
                  {
                     adjustedReturnZoneDepth += (returnZoneDepth[1] - returnZoneDepth[0]) * magarg;
                     adjustedLandingArc += (landingZoneAngle[1] - landingZoneAngle[0]) * magarg;
                  }
                  break;
            }

            sag[n] = GetCRTProfile(points[n].R, baseCurve, adjustedReturnZoneDepth, adjustedLandingArc);
         }

         return sag;
      }



      /// <summary>
      /// Requires CornealFit to be set. Samples the lens sag on a coarse polar grid, fits it with
      /// 7th-order Zernike terms over the corneal fit's MaxR, and maps (corneal minus lens
      /// coefficients) times 1000 on a dim by dim grid.
      /// </summary>
      public double[,] FluoresceinMap(int dim)
      {
         int Rdim = 10;
         int Tdim = 80;
         Theta.clsPolarGrid pg = new Theta.clsPolarGrid(5, Rdim, Tdim);
         double[] corneaSag = new double[Rdim * Tdim];

         //Generate a coarse grid dataset of lens sag and then 
         //evaluate a 7th (or less) order Zernike fit to it. Then 
         //calculate difference and use difference for a fluorescein map.

         for (int n = 0; n < pg.R.Length; n++)
         {
            corneaSag[n] = Sag(pg.Points[n]);
         }

         Theta.clsZernike cornea = new Theta.clsZernike(pg.R, pg.Theta, corneaSag, CornealFit.MaxR, 7, CornealFit.NoData);

         double[] dA = new double[CornealFit.ACoef.Length];
         for (int n = 0; n < dA.Length; n++)
         {
            dA[n] = 1000 * (CornealFit.ACoef[n] - cornea.ACoef[n]);
         }

         Theta.clsExtremum extrema = new Theta.clsExtremum(Theta.clsZernike.ZernikeMap(dA, 101, CornealFit.NoData), CornealFit.NoData);
         // The shift of 3 - Min is measured on a 101-point map and applied to the piston
         // coefficient, which lifts or lowers the whole map toward a minimum of 3.
         dA[0] = dA[0] - (extrema.Min - 3);

         return Theta.clsZernike.ZernikeMap(dA, dim, CornealFit.NoData);
      }

      /// <summary>
      /// Returns 0 at the centre and follows the sphere, cubic, line and edge bands outward. Radii
      /// past every band give 0.
      /// </summary>
      private double GetCRTProfile(double r, double BC, double RZD, double LZA)
      {
         double value = 0;

         if (r <= 0.5 * baseCurveDiameter)
         {
            value = -BC + Math.Sqrt(BC * BC - r * r);
            return value;
         }

         //arc edge  
         double sagitta = Math.Sqrt(BC * BC - 0.25 * (baseCurveDiameter * baseCurveDiameter));

         //edge-sagitta 
         double dz0 = BC - sagitta;

         //edge-slope 
         double slope = 0.5 * baseCurveDiameter / sagitta;

         //RDZ offset
         double offset = dz0 + 0.001 * RZD;

         //LZA slope
         double lzaSlope = Math.Tan(LZA * Math.PI / 180);



         // The cubic c0 + c1 r + c2 r² + c3 r³ is solved from four conditions: depth dz0 and slope
         // at r1, and depth offset and slope lzaSlope at r2. This makes it meet the sphere and the
         // landing line with no step in value or slope. The result is a positive depth and is
         // negated.
         if (r > 0.5 * baseCurveDiameter && r <= 0.5 * rzdDiameter)
         {
            double r1 = 0.5 * baseCurveDiameter;
            double r2 = 0.5 * rzdDiameter;
            DotNetMatrix.GeneralMatrix m1 = new DotNetMatrix.GeneralMatrix(4, 4);
            DotNetMatrix.GeneralMatrix m2 = new DotNetMatrix.GeneralMatrix(4, 1);

            m1.SetElement(0, 0, 1);
            m1.SetElement(0, 1, r1);
            m1.SetElement(0, 2, r1 * r1);
            m1.SetElement(0, 3, r1 * r1 * r1);

            m1.SetElement(1, 1, 1);
            m1.SetElement(1, 2, 2 * r1);
            m1.SetElement(1, 3, 3 * r1 * r1);

            m1.SetElement(2, 0, 1);
            m1.SetElement(2, 1, r2);
            m1.SetElement(2, 2, r2 * r2);
            m1.SetElement(2, 3, r2 * r2 * r2);

            m1.SetElement(3, 1, 1);
            m1.SetElement(3, 2, 2 * r2);
            m1.SetElement(3, 3, 3 * r2 * r2);


            m2.SetElement(0, 0, dz0);
            m2.SetElement(1, 0, slope);
            m2.SetElement(2, 0, offset);
            m2.SetElement(3, 0, lzaSlope);
               
            // m3 holds c0 to c3 in order.
            DotNetMatrix.GeneralMatrix m3 = m1.Inverse() * m2;

            value = m3.GetElement(0, 0) + m3.GetElement(1, 0) * r + m3.GetElement(2, 0) * r * r + m3.GetElement(3, 0) * r * r * r;
            value *= -1;
            return value;
         }
         else if (r > 0.5 * rzdDiameter && r <= 0.5 * lzaDiameter)
         {
            // Straight landing band: the depth starts at offset at half the RZD diameter and grows
            // by tan(LZA) per unit radius. With the defaults and LZA 33, it adds about 0.649 *
            // 0.962 ≈ 0.625 by r = 4.962.
            value = (offset) + lzaSlope * (r - 0.5 * rzdDiameter);
            value *= -1;
            return value;
         }
         else
         {
            // deltaOffset is the landing-line depth at half the LZA diameter. Because bevel equals
            // lzaSlope, erraw is the same line's depth at half the edge return diameter. The slope
            // m between the two therefore equals lzaSlope, and both outer bands continue the
            // landing line.
            double deltaOffset = offset + lzaSlope * (0.5 * lzaDiameter - 0.5 * rzdDiameter);
            double bevel = Math.Tan(LZA * Math.PI / 180);

            double erraw = offset + .5 * bevel * (edgeReturnDiameter - rzdDiameter);


            if (r > 0.5 * lzaDiameter && r <= 0.5 * edgeReturnDiameter)
            {
               double m = 2 * (erraw - deltaOffset) / (edgeReturnDiameter - lzaDiameter);
               value = deltaOffset + m * (r - 0.5 * lzaDiameter);
               value *= -1;
               return value;
            }
            else if (r > 0.5 * edgeReturnDiameter && r <= 0.5 * OverallDiameter)
            {
               double m = 2 * (erraw - deltaOffset) / (edgeReturnDiameter - lzaDiameter);
               value = deltaOffset + m * (r - 0.5 * lzaDiameter);
               value *= -1;
               return value;
            }
         }
         // Radii outside every band above, such as those past half the overall diameter with the
         // default sizes, fall through and give 0.
         return value;
      }


      #endregion






   }
}
