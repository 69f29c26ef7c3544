using System.Linq;
using System.Drawing;
using AviFile;

namespace Theta
{
    public class clsAVI
    {
        public clsAVI()
        {

        }

        /// <summary>
        /// Create an AVI file from a list of file names.
        /// </summary>
        /// <param name="bmpFilenames">bitmap filenames to include</param>
        /// <param name="aviFilename">target AVI filename</param>
        /// <param name="framerate">number of frames per second</param>
        public static void Bitmap2AVI(string [] bmpFilenames, string aviFilename, int framerate)
        {
            // The first bitmap sets the stream's frame format, and it is written as the first
            // frame. An empty array throws here.
            Bitmap image = (Bitmap)Image.FromFile(bmpFilenames[0]);

            AviManager aviManager = new AviManager(aviFilename, false);
            VideoStream aviStream = aviManager.AddVideoStream(false, (double)framerate, image);
            image.Dispose();

            // Starts at 1 because frame 0 was already added when the stream was created. Later
            // bitmaps should match the first one's size and format.
            for (int i = 1; i < bmpFilenames.Length; i++)
            {
                image = (Bitmap)Image.FromFile(bmpFilenames[i]);
                aviStream.AddFrame(image);
                image.Dispose();
            }
            aviManager.Close();
        }
    }
}
