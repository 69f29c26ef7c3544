using System;
namespace Theta
{
	/// <summary>
	/// Class to encapsulate a camera sensor for estimation 
	/// of rear lens field and other parameters.
	/// </summary>
	public class clsCameraSensor
	{
		#region private variables
		/// <summary>
		/// Horizontal resolution in pixels
		/// </summary>
		private int xPixels;

		/// <summary>
		/// Vertical resolution in pixels
		/// </summary>
		private int yPixels;

		private double width_mm;

		private double height_mm;

		private double pixelWidth_mm;

		private double pixelHeight_mm;

		private double xpixpermm;

		private double ypixpermm;

		private CameraSensorType type;

		#endregion

		#region constructors
		/// <summary>
		/// Constructor for a camera sensor object in 
		/// which the camera sensor size is 
		/// specified in millimeters.
		/// </summary>
		/// <param name="xPix">X dimension,
		/// in pixels.</param>
		/// <param name="yPix">Y dimension,
		/// in pixels.</param>
		/// <param name="sensorWidth">X dimension of viewable 
		/// camera area, in mm.</param>
		/// <param name="sensorHeight">Y dimension of viewable 
		/// camera area, in mm.</param>
		public clsCameraSensor(double sensorWidth, double sensorHeight, int xPix, int yPix)
		{
			xPixels = xPix;
			yPixels = yPix;
			type = CameraSensorType.Other;
			width_mm = sensorWidth;
			height_mm = sensorHeight;
			// Pixel counts and sensor sizes must be nonzero; a zero pixel count gives an infinite
			// pixel size.
			pixelWidth_mm = width_mm / xPixels;
			pixelHeight_mm = height_mm / yPixels;
			xpixpermm = xPixels / width_mm;
			ypixpermm = yPixels / height_mm;
		}

		/// <summary>
		/// Constructor for a camera sensor object of a 
		/// standard sensor type.
		/// </summary>
		/// <param name="sensorType">Standard sensor format.</param>
		/// <param name="xPix">X dimension,
		/// in pixels.</param>
		/// <param name="yPix">Y dimension,
		/// in pixels.</param>
		public clsCameraSensor(CameraSensorType sensorType, int xPix, int yPix)
		{
			xPixels = xPix;
			yPixels = yPix;
			type = sensorType;
			SetDimensions();
			pixelWidth_mm = width_mm / xPixels;
			pixelHeight_mm = height_mm / yPixels;
			xpixpermm = xPixels / width_mm;
			ypixpermm = yPixels / height_mm;
		}

		/// <summary>
		/// Constructor for a camera sensor object of a 
		/// standard sensor type and a standard 4:3 resolution.
		/// </summary>
		/// <param name="sensorType">Standard sensor format.</param>
		/// <param name="resolution">Standard sensor resolution.</param>
		public clsCameraSensor(CameraSensorType sensorType, CameraSensorResolution resolution)
		{
			int[] pixels = GetPixelCount(resolution);
			xPixels = pixels[0];
			// Height is forced to 3/4 of the width, e.g. 640 gives 480, ignoring pixels[1].
			yPixels = (int)Math.Round(0.75 * pixels[0]);
			type = sensorType;
			SetDimensions();
			pixelWidth_mm = width_mm / xPixels;
			pixelHeight_mm = height_mm / yPixels;
			xpixpermm = xPixels / width_mm;
			ypixpermm = yPixels / height_mm;
		}

		/// <summary>
		/// Constructor for a camera sensor object known 
		/// only by its pixel densities.
		/// </summary>
		/// <param name="xpixpermm">Horizontal pixels per mm.</param>
		/// <param name="ypixpermm">Vertical pixels per mm.</param>
		public clsCameraSensor(double xpixpermm, double ypixpermm)
		{
			// This constructor sets only the densities; dimensions, pixel counts and pixel sizes
			// stay 0.
			this.xpixpermm = xpixpermm;
			this.ypixpermm = ypixpermm;
		}
		#endregion

		#region public properties
		public int XPixels
		{
			get { return xPixels; }
		}

		public double Xpixpermm
		{
			get { return xpixpermm; }
		}

		public int YPixels
		{
			get { return yPixels; }
		}

		public double Ypixpermm
		{
			get { return ypixpermm; }
		}

		public double Width_mm
		{
			get { return width_mm; }
		}

		public double Height_mm
		{
			get { return height_mm; }
		}

		public double Diagonal_mm
		{
			get { return Math.Sqrt(width_mm * width_mm + height_mm * height_mm); }
		}

		public double PixelWidth_mm
		{
			get { return pixelWidth_mm; }
		}

		public double PixelHeight_mm
		{
			get { return pixelHeight_mm; }
		}

		public CameraSensorType Type
		{
			get { return type; }
		}
		#endregion

		#region private methods
		/// <summary>
		/// Sets the sensor width and height from the sensor type.
		/// </summary>
		private void SetDimensions()
		{
			// Other has no case, so width and height stay 0 and the densities computed after this
			// become infinite.
			switch (type)
			{
				case CameraSensorType.One_ThreePointSixInch:
					width_mm = 4.0;
					height_mm = 3.0;
					break;
				case CameraSensorType.One_ThreePointTwoInch:
					width_mm = 4.536;
					height_mm = 3.416;
					break;
				case CameraSensorType.One_ThirdInch:
					width_mm = 4.8;
					height_mm = 3.6;
					break;
				case CameraSensorType.One_TwoPointSevenInch:
					width_mm = 5.371;
					height_mm = 4.035;
					break;
				case CameraSensorType.One_TwoPointFiveInch:
					width_mm = 5.760;
					height_mm = 4.290;
					break;
				case CameraSensorType.One_HalfInch:
					width_mm = 6.4;
					height_mm = 4.8;
					break;
				case CameraSensorType.One_OnePointEightInch:
					width_mm = 7.176;
					height_mm = 5.319;
					break;
				case CameraSensorType.One_OnePointSevenInch:
					width_mm = 7.6;
					height_mm = 5.7;
					break;
				case CameraSensorType.Two_ThirdsInch:
					width_mm = 8.8;
					height_mm = 6.6;
					break;
				case CameraSensorType.OneInch:
					width_mm = 12.8;
					height_mm = 9.6;
					break;
				case CameraSensorType.Four_ThirdsInch:
					width_mm = 18.0;
					height_mm = 13.5;
					break;
				case CameraSensorType.OnePointEightInch:
					width_mm = 23.7;
					height_mm = 15.7;
					break;
				case CameraSensorType.Film_35mm:
					width_mm = 36.0;
					height_mm = 24.0;
					break;
			}
		}
		#endregion

		#region static methods
		/// <summary>
		/// Gets the horizontal and vertical pixel counts of a resolution.
		/// </summary>
		/// <param name="resolution"></param>
		/// <returns></returns>
		public static int[] GetPixelCount(CameraSensorResolution resolution)
		{
			int[] pixels = new int[2];
			switch (resolution)
			{
				case CameraSensorResolution.Format4by3_0o3Mpix:
					pixels[0] = 640;
					pixels[1] = 480;
					break;
				case CameraSensorResolution.Format4by3_0o8Mpix:
					pixels[0] = 1024;
					pixels[1] = 768;
					break;
				case CameraSensorResolution.Format4by3_1Mpix:
					pixels[0] = 1152;
					pixels[1] = 864;
					break;
				case CameraSensorResolution.Format4by3_2Mpix:
					pixels[0] = 1632;
					pixels[1] = 1224;
					break;
				case CameraSensorResolution.Format4by3_3Mpix:
					pixels[0] = 2000;
					pixels[1] = 1500;
					break;
				case CameraSensorResolution.Format4by3_4Mpix:
					pixels[0] = 2312;
					pixels[1] = 1736;
					break;
				case CameraSensorResolution.Format4by3_5Mpix:
					pixels[0] = 2584;
					pixels[1] = 1936;
					break;
				case CameraSensorResolution.Format4by3_6Mpix:
					pixels[0] = 2832;
					pixels[1] = 2128;
					break;
				case CameraSensorResolution.Format4by3_7Mpix:
					pixels[0] = 3056;
					pixels[1] = 2288;
					break;
				case CameraSensorResolution.Format4by3_8Mpix:
					pixels[0] = 3264;
					pixels[1] = 2448;
					break;
				case CameraSensorResolution.Format4by3_9Mpix:
					pixels[0] = 3464;
					pixels[1] = 2600;
					break;
				case CameraSensorResolution.Format4by3_10Mpix:
					pixels[0] = 3648;
					pixels[1] = 2736;
					break;
				case CameraSensorResolution.Format4by3_12Mpix:
					pixels[0] = 4000;
					pixels[1] = 3000;
					break;
			}
			return pixels;
		}

		/// <summary>
		/// Gets the optical format label of a sensor type.
		/// </summary>
		/// <param name="sensor"></param>
		/// <returns></returns>
		public static string GetCameraSensorDetails(CameraSensorType sensor)
		{
			string details = "";
			// Matches on the enum name as a string, so renaming an enum member silently yields an
			// empty label.
			switch (sensor.ToString())
			{
				case "Other":
					break;
				case "One_ThreePointSixInch":
					details = "1/3.6\"";
					break;
				case "One_ThreePointTwoInch":
					details = "1/3.2\"";
					break;
				case "One_ThirdInch":
					details = "1/3\"";
					break;
				case "One_TwoPointSevenInch":
					details = "1/2.7\"";
					break;
				case "One_TwoPointFiveInch":
					details = "1/2.5\"";
					break;
				case "One_HalfInch":
					details = "1/2\"";
					break;
				case "One_OnePointEightInch":
					details = "1/1.8\"";
					break;
				case "One_OnePointSevenInch":
					details = "1/1.7\"";
					break;
				case "Two_ThirdsInch":
					details = "2/3\"";
					break;
				case "OneInch":
					details = "1\"";
					break;
				case "Four_ThirdsInch":
					details = "4/3\"";
					break;
				case "OnePointEightInch":
					details = "1.8\"";
					break;
				case "Film_35mm":
					details = "35 mm";
					break;
			}
			return details;
		}
		#endregion
	}
}
