using System;
using System.Drawing;

namespace Theta
{
	/// <summary>
	/// Class to encapsulate algorithms for adding and 
	/// removing monochromatic barrel distortion 
	/// artifacts from image. This distortion depends 
	/// entirely on the sensor aperture, because any estimate 
	/// would be two dimensional and have positive NA 
	/// by assumption. Distortion must still respect 
	/// field relative directionality, so any 
	/// method must at least consider a perfect point 
	/// source in the scene to properly replicate the 
	/// real response of the sensor, for the 
	/// telecentric case. Here, we have to consider an 
	/// angular FOV also, after projecting the 
	/// rays distorted image origin back out to 
	/// the scene. Centered at the camera axis, 
	/// all sensor pixels are a 2 D angular 
	/// projection into a 3 D lensed area on the sensor.
	/// </summary>
	public class clsDistortion
	{
		public clsDistortion()
		{
			
		}

		/// <summary>
		/// Removes barrel distortion by resampling each pixel 
		/// from its radially displaced position in the 
		/// distorted image.
		/// </summary>
		/// <param name="percentDistortion">Distortion in % </param>
		/// <param name="distortedImage">Actual distorted Bitmap.</param>
		/// <returns>Undistorted Bitmap image.</returns>
		public static Bitmap UnDistort(double percentDistortion, Bitmap distortedImage)
		{
			int xPixels = distortedImage.Width;
			int yPixels = distortedImage.Height;
			int xPixels_2 = xPixels / 2;
			int yPixels_2 = yPixels / 2;
			Bitmap cleanImage = new Bitmap(xPixels, yPixels);
			double diagOneHalf = 0.5 * Math.Sqrt(xPixels * xPixels + yPixels * yPixels);
			// R is the half-diagonal shrunk by the distortion, e.g. half-diagonal 500 px at 10%
			// gives R = 454.5 and C = 45.5 px.
			double R = diagOneHalf / (1.0 + 1e-2 * percentDistortion);
			double C = diagOneHalf - R;
			for (int j = 0; j < yPixels; j++)
			{
				for (int i = 0; i < xPixels; i++)
				{
					double dx = i - xPixels_2;
					double dy = yPixels_2 - j;
					double r1 = Math.Sqrt(dx * dx + dy * dy);
					double theta = Math.Atan2(dy, dx);
					// Radial offset grows as the cube of r / R, so a pixel at r = R is sampled C
					// pixels farther out and the center does not move.
					double t = r1 / R;
					double r2 = C * t * t * t;
					double x1 = dx + r2 * Math.Cos(theta);
					double  y1 = dy + r2 * Math.Sin(theta);
					int xu = (int)Math.Round(x1 + xPixels_2);
					int yu = (int)Math.Round(yPixels_2 - y1);
					// Source positions outside the distorted image leave the output pixel at the
					// Bitmap's initial value.
					if (xu >= 0 && xu < xPixels && yu >= 0 && yu < yPixels)
						cleanImage.SetPixel(i, j, distortedImage.GetPixel(xu, yu));
				}
			}
			return cleanImage;
		}
	}
}
