using System;
using System.Drawing;

namespace Theta
{
	public class clsLineSpreadFunction
	{
		private double slitWidth;
		private double magnification;
		double scale_pixpermm; // image scale

		/// <summary>
		/// Width of slit in nanometers
		/// </summary>
		public double SlitWidth
		{
			get { return slitWidth; }
			set { slitWidth = value; }
		}

		/// <summary>
		/// Magnification factor of optical system
		/// </summary>
		public double Magnification
		{
			get { return magnification; }
			set { magnification = value; }
		}

		/// <summary>
		/// Image scale in pixels per mm.
		/// </summary>
		public double Scale_pixpermm
		{
			get { return scale_pixpermm; }
			set { scale_pixpermm = value; }
		}

		public clsPoint2D[] GetMTF(Bitmap image)
		{
			// The array length is the largest power of two not above the first dimension of the
			// green channel; the elements are left null.
			int bits = (int)Math.Floor(Math.Log(clsImage.Bitmap2Double(image,ChannelType.Green).GetLength(0),2.0));
			clsPoint2D[] r = new clsPoint2D[(int)Math.Pow(2.0,bits)];
			return r;
		}

		/// <summary>
		/// Initializes a new instance of clsLineSpreadFunction
		/// </summary>
		/// <param name="slitWidth">Slit width in nanometers.</param>
		/// <param name="magnification">Magnification factor of optical system.</param>
		/// <param name="scale_pixpermm">Image scale in pixels per mm.</param>
		public clsLineSpreadFunction(double slitWidth,double magnification,double scale_pixpermm)
		{
			this.slitWidth = slitWidth;
			this.magnification = magnification;
			this.scale_pixpermm = scale_pixpermm;
		}
	}
}
