/*
 * Serves as the shared base for lens back surfaces. Derived classes supply the sag at polar
 * points, a copy method and the overall diameter, while this class holds the corneal Zernike fit,
 * fluorescein results, radial profiles, type and tint. UpdateFluoresceinImage ties them together:
 * it builds a dim by dim map of lens sag minus corneal height times 1000 and shifts it so its
 * minimum is 3. It then cuts profiles through the centre and renders the map as a banded green
 * image. CornealFit must be set first, and the derived Sag and OverallDiameter drive every sample.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Theta;

namespace CallaNia
{
   public abstract class clsPosteriorSurface
   {
      #region Member variables


      backSurfaceType type;
      BitmapImage fluoresceinImage;
      Theta.clsZernike cornealFit;
      Theta.clsZernike fluorFit;
      Theta.clsZernike fluorFitRadial;
      /// <summary>
      /// Indexed [x, y], with x the column and y the row counted from the top.
      /// </summary>
      double[,] fluorMap;

      /// <summary>
      /// Points along the central row and column of the fluorescein map, with the factor of 1000
      /// removed.
      /// </summary>
      Theta.clsPoint2D[] radialHProfile;
      Theta.clsPoint2D[] radialVProfile;
      string originalSerialNumber;
      lensTintType tint;

      #endregion

      #region Construction and destruction

      protected clsPosteriorSurface()
      {

      }

      #endregion

      #region Methods


      /// <summary>
      /// Depth at one polar point; both derived classes compute it through the array overload.
      /// </summary>
      public abstract double Sag(Theta.clsPolarPoint2D point);
      public abstract double[] Sag(Theta.clsPolarPoint2D[] point);

      public abstract clsPosteriorSurface Copy();
      #endregion

      #region Properties

      /// <summary>
      /// Abstract because each surface ties other geometry to it: the CRT setter moves its outer
      /// band limits and the RG4 setter reloads the lens from a new code.
      /// </summary>
      public abstract double OverallDiameter
      {
         get;
         set;
      }

      public string OriginalSerialNumber
      {
         get { return originalSerialNumber; }
         set { originalSerialNumber = value; }
      }

      public Theta.clsPoint2D[] RadialHProfile
      {
         get { return radialHProfile; }
         set { radialHProfile = value; }
      }

      public Theta.clsPoint2D[] RadialVProfile
      {
         get { return radialVProfile; }
         set { radialVProfile = value; }
      }

      public Theta.clsZernike CornealFit
      {
         get { return cornealFit; }
         set { cornealFit = value; }
      }

      public Theta.clsZernike FluorFit
      {
         get { return fluorFit; }
         set { fluorFit = value; }
      }

      public BitmapImage FluoresceinImage
      {
         get { return fluoresceinImage; }
         set { fluoresceinImage = value; }
      }

      public double[,] FluorMap
      {
         get { return fluorMap; }
         set { fluorMap = value; }
      }

      public backSurfaceType Type
      {
         get { return type; }
         set { type = value; }
      }

      public lensTintType Tint
      {
         get { return tint; }
         set { tint = value; }
      }

      #endregion



      public void UpdateFluoresceinImage(int dim, string path)
      {
         UpdateFluoresceinImage(dim, 0, 0, path);
      }

      /// <summary>
      /// dx and dy move the corneal fit before the comparison; they are divided by the fit's MaxR,
      /// and after a move the piston term is removed. Coefficients 1 and 2 are set to 0 in every
      /// case.
      /// </summary>
      public unsafe void UpdateFluoresceinImage(int dim, double dx, double dy, string path)
      {
         int mRadial = 10;
         int mAzimuthal = 24;

         Theta.clsPolarGrid pg = new Theta.clsPolarGrid(0.5 * OverallDiameter, mRadial, mAzimuthal);

         double[] sag = new double[mRadial * mAzimuthal];
         sag = Sag(pg.Points);
         Theta.clsZernike corneaFit = new Theta.clsZernike(pg.R, pg.Theta, sag, 0.5 * OverallDiameter, 7, cornealFit.NoData);

         int n = cornealFit.ACoef.Length;
         double[] aCoef = new double[n];

         for (int i = 0; i < n; i++)
         {
            aCoef[i] = cornealFit.ACoef[i];
         }

         if ((dx != 0) || (dy != 0))
         {
            aCoef = Theta.clsZernike.Translate(cornealFit.ACoef, dx / cornealFit.MaxR, dy / cornealFit.MaxR);
            aCoef = Theta.clsZernike.RemovePiston(aCoef);
         }

         aCoef[1] = 0;
         aCoef[2] = 0;

         fluorMap = new double[dim, dim];

         double[,] fluor = Theta.clsZernike.ZernikeMap(aCoef, dim, cornealFit.NoData);

         Theta.clsExtremum eTemp = new Theta.clsExtremum(fluor, cornealFit.NoData);

         Theta.clsPolarPoint2D ppTemp = null;
         double x = 0;
         double y = 0;
         double r = 0;
         double theta = 0;
         double corneaSag = 0;
         double fluorSag = 0;

         for (int i = 0; i < dim; i++)
         {
            for (int j = 0; j < dim; j++)
            {

               // x runs left to right across j and y runs top to bottom across i. With dim 101 and
               // an overall diameter of 10.5, j = 0, 50 and 100 give x = -5.25, 0 and 5.25. A dim
               // of 1 makes dim - 1 zero and the coordinates NaN.
               x = 0.5 * OverallDiameter * (2.0 * j / (dim - 1) - 1);
               y = 0.5 * OverallDiameter * (1 - 2.0 * i / (dim - 1));
               r = Math.Sqrt(x * x + y * y);
               theta = Math.Atan2(y, x);
               // Corners outside the lens circle get NoData; inside, the map holds lens sag minus
               // corneal height, times 1000.
               if (r > 0.5 * OverallDiameter)
               {
                  fluorMap[j, i] = cornealFit.NoData;
               }
               else
               {
                  ppTemp = new Theta.clsPolarPoint2D(r, theta);
                  corneaSag = Sag(ppTemp);
                  fluorSag = fluor[j, i];
                  fluorMap[j, i] = 1000 * (corneaSag - fluorSag);

               }
            }
         }

         Theta.clsExtremum extremaRaw = new Theta.clsExtremum(fluorMap, cornealFit.NoData);

         for (int i = 0; i < dim; i++)
         {
            for (int j = 0; j < dim; j++)
            {
               x = 0.5 * OverallDiameter * (2.0 * j / (dim - 1) - 1);
               y = 0.5 * OverallDiameter * (1 - 2.0 * i / (dim - 1));
               r = Math.Sqrt(x * x + y * y);
               if (r > 0.5 * OverallDiameter)
               {
                  fluorMap[j, i] = 0;
               }
               else
               {
                  // Adds 3 - Min to each inside value, so the lowest becomes 3; outside pixels
                  // become 0 rather than NoData and so fall into the first colour band below.
                  fluorMap[j, i] += -(extremaRaw.Min - 3);
               }

            }
         }

         // Profiles are taken after the shift, through row and column a / 2, which is the exact
         // centre only for an odd dim. Both span -MaxR to MaxR of the corneal fit, with the
         // vertical one running from top to bottom.
         int a = fluorMap.GetLength(0);
         radialHProfile = new Theta.clsPoint2D[a];
         radialVProfile = new Theta.clsPoint2D[a];
         for (int i = 0; i < a; i++)
         {
            double delta = 2.0 / (a - 1);
            radialHProfile[i] = new Theta.clsPoint2D(cornealFit.MaxR * (-1 + i * delta), 0.001 * fluorMap[i, a / 2]);
            radialVProfile[i] = new Theta.clsPoint2D(cornealFit.MaxR * (1 - i * delta), 0.001 * fluorMap[a / 2, i]);
         }

         int Num = 10; // Number of colors
         int tweak = 0;  // Swirlyness of the color 

         using (Bitmap image = new Bitmap(dim, dim, PixelFormat.Format24bppRgb))
         {
            // Lock the bitmap's bits.
            BitmapData bmd = image.LockBits(new Rectangle(0, 0, dim, dim), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int w = bmd.Width;
            int h = bmd.Height;
            byte* p = (byte*)(void*)bmd.Scan0;
            // Bitmap rows are padded to a multiple of four bytes; with dim 101 a row has 303 pixel
            // bytes and a stride of 304, so one byte is skipped per row.
            int nOffset = bmd.Stride - w * 3;

            double val = 0;

            for (int y0 = 0; y0 < h; ++y0)
            {
               for (int x0 = 0; x0 < w; ++x0)
               {
                  // Values fall into bands ten units wide: val 37 gives z = 3, and since tweak is
                  // 0 the green value is 0.3 * 255 = 76. From 100 up, and for NoData, the pixel is
                  // full green; red and blue stay 0. Format24bppRgb stores blue, green, red, so
                  // p[1] is green.
                  val = fluorMap[x0, y0];
                  int z = (int)Math.Floor(0.01 * Num * val);
                  double data = (double)z / (double)Num;
                  data = SFunction(data, tweak);

                  if (val == cornealFit.NoData)
                  {
                     p[2] = 0;
                     p[1] = 255;
                     p[0] = 0;
                  }
                  else if (z >= Num)
                  {
                     p[2] = 0;
                     p[1] = 255;
                     p[0] = 0;
                  }
                  else
                  {
                     p[2] = 0;
                     p[1] = (byte)(data * 255);
                     p[0] = 0;
                  }
                  p += 3;
               }
               p += nOffset;
            }

            // The image is encoded as an in-memory BMP and loaded with OnLoad caching, which reads
            // the whole stream during EndInit so it can be disposed afterwards. Freeze makes the
            // result read-only and usable from other threads.
            image.UnlockBits(bmd);
            using (MemoryStream ms = new MemoryStream())
            {
               image.Save(ms, ImageFormat.Bmp);
               ms.Seek(0, SeekOrigin.Begin);
               fluoresceinImage = new BitmapImage();
               fluoresceinImage.BeginInit();
               fluoresceinImage.CacheOption = BitmapCacheOption.OnLoad;
               fluoresceinImage.StreamSource = ms;
               fluoresceinImage.EndInit();
               fluoresceinImage.Freeze();
            }

         }
         GC.Collect();
         GC.WaitForPendingFinalizers();


      }

     

      /// <summary>
      /// S-shaped remap of [0, 1] that keeps 0, 0.5 and 1 fixed and steepens the middle as m grows;
      /// m = 0 returns x unchanged. With m = 1, 0.25 maps to 0.125 and 0.75 to 0.875. Because x - 1
      /// is negative, a non-integer 2 * m makes Math.Pow return NaN on the upper branch.
      /// </summary>
      private double SFunction(double x, double m)
      {
         if (m == 0)
         {
            return x;
         }
         double value = 0;

         if (x < 0.5)
         {
            value = Math.Pow(x, 2 * m) / Math.Pow(0.5, ((2 * m) - 1));
         }
         else
         {
            value = 1 - Math.Pow(x - 1, 2 * m) / Math.Pow(0.5, ((2 * m) - 1));
         }

         return value;










      }

      private void UpdateLog(string path, string str)
      {
         FileStream LOG_FILE = new FileStream(path + "CRTlog.txt", FileMode.Append, FileAccess.Write);
         StreamWriter writer = new StreamWriter(LOG_FILE);
         writer.WriteLine(str);
         writer.Close();
         LOG_FILE.Dispose();
      }
   }
}
