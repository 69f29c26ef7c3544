/*
 * Converts images between System.Drawing bitmaps and WPF bitmap types by encoding to a memory
 * stream and decoding it again. It also writes a BitmapSource to a BMP file. BMP keeps pixels
 * exact, while one conversion path goes through JPEG.
 */
using System.Linq;

using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;

namespace ThetaWPF
{
	public class clsWPFImage
	{
		public clsWPFImage()
		{}

		/// <summary>
		/// The stream is rewound because the decoder reads from its current position. It is left
		/// open, since the BitmapImage may read from it after EndInit.
		/// </summary>
		public static System.Windows.Media.Imaging.BitmapImage Bitmap2BitmapImage(System.Drawing.Bitmap image)
		{
			Image inp = (Image)image;
			BitmapImage bitmapImage = new BitmapImage();

			bitmapImage.BeginInit();
			MemoryStream memoryStream = new MemoryStream();
			inp.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
			memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
			bitmapImage.StreamSource = memoryStream;
			bitmapImage.EndInit();

			return bitmapImage;
		}
		/// <summary>
		/// JPEG is lossy and holds no alpha, so pixels may differ from the source. The image reads
		/// from its own copy of the bytes, which lets the encoding stream be closed.
		/// </summary>
		public static System.Windows.Media.Imaging.BitmapImage BitmapSourceToBitmapImage(System.Windows.Media.Imaging.BitmapSource bitmapSource)
		{
			JpegBitmapEncoder encoder = new JpegBitmapEncoder();
			MemoryStream memoryStream = new MemoryStream();
			BitmapImage bImg = new BitmapImage();

			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
			encoder.Save(memoryStream);

			bImg.BeginInit();
			bImg.StreamSource = new MemoryStream(memoryStream.ToArray());
			bImg.EndInit();

			memoryStream.Close();

			return bImg;
		}
		public static System.Drawing.Bitmap BitmapSource2Bitmap(BitmapSource bitmapsource)
		{
			System.Drawing.Bitmap bitmap;
			using (MemoryStream outStream = new MemoryStream())
			{
				BitmapEncoder enc = new BmpBitmapEncoder();
				enc.Frames.Add(BitmapFrame.Create(bitmapsource));
				enc.Save(outStream);
				// A System.Drawing.Bitmap built from a stream expects that stream to stay open for
				// the bitmap's lifetime, so an independent copy is returned instead.
				using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(outStream))
				{
					bitmap = new System.Drawing.Bitmap(streamBitmap);
				}
			}
			return bitmap;
		}
		/// <summary>
		/// FileMode.Create replaces any existing file of that name.
		/// </summary>
		public static void SaveSourceToBitmap(BitmapSource source, string filename)
		{
			BmpBitmapEncoder encoder = new BmpBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(source));
			FileStream fileStream = File.Open(filename, FileMode.Create, FileAccess.Write);
			encoder.Save(fileStream);
			fileStream.Dispose();
		}
	}
}
