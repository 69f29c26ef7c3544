// Plain stand-in for AviFile (the "AVI wrapper" over Windows' avifil32 Video for Windows API),
// which no registry serves and whose host API does not exist outside Windows. It has the four
// members clsAVI.Bitmap2AVI calls so that code builds and runs; it writes no file: it only checks
// that every frame has the first frame's size.
using System;
using System.Drawing;

namespace AviFile
{
    public class AviManager
    {
        /// <summary>open = false creates a new file (stand-in: nothing is written).</summary>
        public AviManager(string fileName, bool open) { }

        /// <summary>A video stream whose frame size is the first frame's; that frame is frame 0.</summary>
        public VideoStream AddVideoStream(bool isCompressed, double frameRate, Bitmap firstFrame)
        {
            VideoStream stream = new VideoStream(firstFrame.Width, firstFrame.Height);
            stream.AddFrame(firstFrame);
            return stream;
        }

        public void Close() { }
    }

    public class VideoStream
    {
        private readonly int width;
        private readonly int height;

        internal VideoStream(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void AddFrame(Bitmap bmp)
        {
            if (bmp.Width != width || bmp.Height != height)
                throw new ArgumentException("Every frame must have the first frame's size.");
        }
    }
}
