/*
 * Models a back surface of four conic zones whose radii, conics and widths come from a fixed table
 * decrypted from a file at construction. A text code selects the table row: LoadLens parses
 * diameter, mean K and correction from the code, turns them into a row index and builds the zones.
 * GetCode builds the code back from those three values. The OverallDiameter, MeanK and
 * DesiredCorrection setters each rebuild the code and reload, so setting any one replaces the
 * whole geometry. Sag evaluates the zone holding each radius and adds offsets that make
 * neighbouring zones meet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace CallaNia
{
   public class clsRG4 : clsPosteriorSurface
   {

      #region Member Variables

      string code;
      string databasePath;
      List<double[]> data;
      /// <summary>
      /// Null until LoadLens succeeds; the location-only constructor leaves it null, so a code or
      /// setter must load a lens before Sag is called.
      /// </summary>
      clsLensZone[] zones;

      double meanK;
      double desiredCorrection;
      double overallDiameter;
     
 
      
      #endregion

      #region Construction and destruction

      public clsRG4(string databaseLocation)
      {
         Type = backSurfaceType.RG4;
         data = new List<double[]>();
         databasePath = databaseLocation;
         LoadDatabase(databasePath);
      }

      public clsRG4(string RG4code, string databaseLocation)
      {
         Type = backSurfaceType.RG4;
         data = new List<double[]>();
         databasePath = databaseLocation;
         LoadDatabase(databasePath);
         LoadLens(RG4code);
      }

      #endregion

      #region Properties      

      public override double OverallDiameter
      {
         get
         {
            return overallDiameter;
         }
         set
         {
            overallDiameter = value;
            code = GetCode(overallDiameter, meanK, desiredCorrection);
            LoadLens(code);
         }
      }

      public string Code
      {
         get { return code; }
         set { code = value; }
      }

      public clsLensZone[] Zones
      {
         get { return zones; }
         set { zones = value; }
      }

      public double MeanK
      {
         get { return meanK; }
         set
         {
            meanK = value;      
            code = GetCode(overallDiameter, meanK, desiredCorrection);
            LoadLens(code);
         }
      }

      public double DesiredCorrection
      {
         get { return desiredCorrection; }
         set 
         {
            desiredCorrection = value;
            // Clamped to 1.0 to 5.0 before the code is built, so 0.5 becomes 1.0 and 7 becomes
            // 5.0; this keeps the code's correction digit between 0 and 8.
            desiredCorrection = Math.Max(1.0, desiredCorrection);
            desiredCorrection = Math.Min(desiredCorrection, 5.0);
            code = GetCode(overallDiameter, meanK, desiredCorrection);
            LoadLens(code);
         }
      }

      #endregion

      #region Methods    

      /// <summary>
      /// Decrypts into a buffer exactly the size of the table, because a MemoryStream built over an
      /// array writes into that array and cannot grow. A second stream over the same array then
      /// reads it from the start as 4329 rows of 12 doubles.
      /// </summary>
      private void LoadDatabase(string path)
      {
         string filename = "Jallero.crt";
         string password = "<database-password>";
         byte[] decrypted = new byte[4329 * 12 * sizeof(double)];
         Stream stream = new MemoryStream(decrypted);
         Theta.clsEncryption.Decrypt(path + filename, stream, password);

         stream = new MemoryStream(decrypted);
         BinaryReader reader = new BinaryReader(stream);

         for (int d = 0; d < 4329; d++)
         {
            double[] array = new double[12];
            for (int n = 0; n < array.Length; n++)
            {
               array[n] = reader.ReadDouble();
            }
            data.Add(array);
         }
      }

      /// <summary>
      /// Code layout: three digits of diameter times 10, then mean K letters, then two correction
      /// digits. Six-character codes use one letter counted from 'A' at 40 in steps of 0.25; longer
      /// codes read the second letter from 'A' at 46.5. Any parse failure, or a row index outside
      /// the table, ends as SystemException.
      /// </summary>
      public void LoadLens(string RG4code)
      {
         code = RG4code;
         zones = null;

         try
         {
            overallDiameter = 0.1 * double.Parse(RG4code.Substring(0, 3));
            string correction = "";
            string k = "";
            byte[] array = null;
            if (RG4code.Length == 6)
            {
               correction = RG4code.Substring(4, 2);

               k = RG4code.Substring(3, 1);

               array = System.Text.Encoding.UTF8.GetBytes(k);
               meanK = 40 + (array[0] - 65) * 0.25;

            }
            else
            {
               correction = RG4code.Substring(5, 2);

               k = RG4code.Substring(3, 2);
               array = System.Text.Encoding.UTF8.GetBytes(k);
               meanK = 46.5 + (array[1] - 65) * 0.25;
            }

            desiredCorrection = 1.0 + (int.Parse(correction) * 0.5);

            // Worked case: code 104A00 gives diameter 10.4, mean K 40 and correction 1.0, so the
            // row is 5 * 2 * 333 + 4 * 9 * 9 + 2 * 4 = 3662; Math.Round absorbs the small floating
            // error in the diameter.
            int n = (int)Math.Round(5 * (12.4 - overallDiameter) * 333 + 4 * (49 - meanK) * 9 + 2 * (5 - desiredCorrection));


            double[] a = data[n];

            // Zone 0 is spherical out to diameter a[1]; zones 1 and 2 widen the previous diameter
            // by twice a[4] and twice a[6]; zone 2 has conic -a[7]²; zone 3 runs to the overall
            // diameter.
            zones = new clsLensZone[4];
            zones[0] = new clsLensZone(a[0], 0.0, a[1]);
            zones[1] = new clsLensZone(a[3], 0, a[1] + 2 * a[4]); ;
            zones[2] = new clsLensZone(a[5], -a[7] * a[7], zones[1].Diameter + 2 * a[6]);
            zones[3] = new clsLensZone(a[8], 0, overallDiameter);


         }
         catch
         {
            throw new SystemException("Invalid RG4 code");
         }

         if (zones == null)
         {
            throw new SystemException("Invalid RG4 code");
         }
      }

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

         double[] conicOffsets = GetConicOffsets();

         for (int n = 0; n < Num; n++)
         {
            double r = points[n].R;
            double start = 0;
            double end = 0;

            for (int m = 0; m < zones.Length; m++)
            {
               double Rs = zones[m].Radius;
               double K = zones[m].Conic;

               end = 0.5 * zones[m].Diameter;

               // Zones are tested in order with inclusive ends, so a radius exactly on a boundary
               // uses the inner zone. Setting m to the last index ends the loop after this pass,
               // and radii beyond the last zone keep sag 0.
               if (r >= start && r <= end)
               {
                  // For a sphere (K = 0) with R = 8 at r = 3, this gives -9 / (8 + 7.416) ≈ -0.584
                  // before the offset.
                  sag[n] = -r * r / (Rs + Math.Sqrt(Rs * Rs - (K + 1) * r * r)) + conicOffsets[m];
                  m = zones.Length - 1;
               }
               start = 0.5 * zones[m].Diameter;
            }
         }
         return sag;
      }

      /// <summary>
      /// offsets[m + 1] is offsets[m] plus the gap between zones m and m + 1 at zone m's edge
      /// radius, so each zone starts at the depth where the previous one ends; zone 0's offset is
      /// 0.
      /// </summary>
      private double[] GetConicOffsets()
      {
         double[] offsets = null;
         double offset = 0;

         offsets = new double[zones.Length];
         for (int m = 0; m < offsets.Length - 1; m++)
         {
            double zone1Diameter = zones[m].Diameter;
            double zone1Radius = zones[m].Radius;
            double zone1Conic = zones[m].Conic;

            double zone2Radius = zones[m + 1].Radius;
            double zone2Conic = zones[m + 1].Conic;

            double z1 = -(0.25 * zone1Diameter * zone1Diameter) / (zone1Radius + Math.Sqrt(zone1Radius * zone1Radius - (zone1Conic + 1) * (0.25 * zone1Diameter * zone1Diameter)));
            double z2 = -(0.25 * zone1Diameter * zone1Diameter) / (zone2Radius + Math.Sqrt(zone2Radius * zone2Radius - (zone2Conic + 1) * (0.25 * zone1Diameter * zone1Diameter)));

            offsets[m + 1] = z1 - z2 + offset;
            offset = offsets[m + 1];
         }

         return offsets;
      }

      /// <summary>
      /// Bands of mean K: up to 42.25 gives 11.2, up to 43.75 gives 10.8, up to 47.5 gives 10.4,
      /// and above that 10.0; 43.0 gives 10.8. NaN matches no band and gives 0.
      /// </summary>
      public static double SuggestedDiameter(double meanK)
      {
         double value = 0;
         if (meanK <= 42.25)
         {
            value = 11.2;
         }
         if ((meanK > 42.25) && (meanK <= 43.75))
         {
            value = 10.8;
         }
         if ((meanK > 43.75) && (meanK <= 47.5))
         {
            value = 10.4;
         }
         if ((meanK > 47.5))
         {
            value = 10.0;
         }
         return value;
      }

      /// <summary>
      /// Inverse of the parsing in LoadLens: GetCode(10.4, 47.0, 2.0) gives 104, then Z and 'A' + 4
      /// * 0.5 = 'C', then 02, i.e. 104ZC02, which LoadLens reads back as 47.0 and 2.0. Below 46.5,
      /// 40.5 gives the single letter C. Diameter and correction are truncated to integers, not
      /// rounded.
      /// </summary>
      public static string GetCode(double diameter, double meanK, double correction)
      {

         int Tint = (int)(10 * diameter);

         string Col = Tint.ToString();

         if (meanK >= 46.5)
         {
            Col = Col + "Z";
            char[] array = new char[1];
            array[0] = (char)(4 * (meanK - 46.5) + (int)'A');
            Col += new string(array);
         }
         else
         {
            char[] array = new char[1];
            array[0] = (char)(4 * (meanK - 40) + (int)'A');
            Col += new string(array);
         }
         int Pow = (int)(2 * (correction - 1));
         Col = Col + "0" + Pow.ToString();
         return Col;
      }

      /// <summary>
      /// Rebuilds from the code and the same table location, which decrypts the file again. The
      /// fit, image and map are assigned directly, the profiles get new point arrays, and setting
      /// OverallDiameter regenerates the code and reloads the zones.
      /// </summary>
      public override clsPosteriorSurface Copy()
      {
         clsRG4 rg4 = new clsRG4(code, databasePath);
         rg4.CornealFit = CornealFit;
         rg4.FluoresceinImage = FluoresceinImage;
         rg4.FluorFit = FluorFit;
         rg4.FluorMap = FluorMap;
         rg4.OverallDiameter = overallDiameter;

         if (RadialHProfile != null)
         {
            int n = RadialHProfile.Length;
            rg4.RadialHProfile = new Theta.clsPoint2D[n];
            rg4.RadialVProfile = new Theta.clsPoint2D[n];
            for (int o = 0; o < n; o++)
            {
               if (RadialHProfile[o] != null)
               {
                  rg4.RadialHProfile[o] = new Theta.clsPoint2D(RadialHProfile[o].X, RadialHProfile[o].Y);
               }
               if (RadialVProfile[o] != null)
               {
                  rg4.RadialVProfile[o] = new Theta.clsPoint2D(RadialVProfile[o].X, RadialVProfile[o].Y);
               }
            }
         }

         return rg4;
      }


      #endregion

   }
}
