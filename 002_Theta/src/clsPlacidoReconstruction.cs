using System;
using System.Drawing;
using System.Linq;

namespace Theta
{
	/// <summary>
	/// Class to reconstruct corneal topography from a placido topography signature.
	/// </summary>
	public class clsPlacidoReconstruction
	{
		private clsHoughTransformCircle hough;
		private double[,] edgeImage;
		private double[,] binaryImage;
		private double[,] polarImage;

		public clsPlacidoReconstruction(Bitmap image)
		{
			// Wide images are resampled to 400 px wide, keeping the aspect ratio. This uses
			// smaller radius bounds than the 100 to 150 used for images at full size.
			if (image.Width > 400)
			{
				double m = (double)image.Height / image.Width;
				// create a Hough transform circle for the resampled image
				hough = new clsHoughTransformCircle(clsImage.Resample(image,400,(int)Math.Round(m * 400),ResamplingType.CubicBSpline),40,50,0.75);
			}
			else
			{
				hough = new clsHoughTransformCircle(image,100,150,0.75);
			}
			// Only the edge image is set here; BinaryImage and PolarImage stay null until
			// assigned.
			edgeImage = hough.EdgeImage;
		}

		/// <summary>
		/// Hough transform circle detection 
		/// </summary>
		public clsHoughTransformCircle Hough
		{
			get { return hough; }
		}

		/// <summary>
		/// Edge detector image
		/// </summary>
		public double[,] EdgeImage
		{
			get { return edgeImage; }
			set { edgeImage = value; }
		}

		/// <summary>
		/// Binary circle mask image (calculated from EdgeImage and its Hough transform)
		/// </summary>
		public double[,] BinaryImage
		{
			get { return binaryImage; }
			set { binaryImage = value; }
		}

		/// <summary>
		/// Polar transformed placido image
		/// </summary>
		public double[,] PolarImage
		{
			get { return polarImage; }
			set { polarImage = value; }
		}
	}
}
