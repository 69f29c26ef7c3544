/*
 * Describes one rotationally symmetric band of a lens surface by its radius of curvature, conic
 * constant and outer diameter, plus two blend widths; clsRG4 builds four of these and evaluates
 * each with the conic sag formula.
 */
namespace CallaNia
{
   public class clsLensZone
   {
      #region Member variables      

      double radius;
      double conic;
      double diameter;

      /// <summary>
      /// The constructor does not set these, so both stay 0 until assigned.
      /// </summary>
      double startBlendWidth;
      double endBlendWidth;

      #endregion

      #region Construction and destruction

      public clsLensZone(double surfaceRadius, double surfaceConic, double zoneDiameter)
      {
         radius = surfaceRadius;
         conic = surfaceConic;
         diameter = zoneDiameter;       

      }

      #endregion

      #region Methods

      #endregion

      #region Properties

      public double Radius
      {
         get { return radius; }
         set { radius = value; }
      }

      public double Conic
      {
         get { return conic; }
         set { conic = value; }
      }

      public double Diameter
      {
         get { return diameter; }
         set { diameter = value; }
      }

      public double StartBlendWidth
      {
         get { return startBlendWidth; }
         set { startBlendWidth = value; }
      }

      public double EndBlendWidth
      {
         get { return endBlendWidth; }
         set { endBlendWidth = value; }
      }

      #endregion

      #region Overrides      

      /// <summary>
      /// MemberwiseClone copies all five double fields, so the copy shares nothing with the
      /// original.
      /// </summary>
      public clsLensZone Copy()
      {
         return MemberwiseClone() as clsLensZone;
      }

      #endregion



   }
}
