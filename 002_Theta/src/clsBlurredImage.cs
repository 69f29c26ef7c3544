using System;
using System.Collections.Generic;
using System.Drawing;

namespace Theta
{
    /// <summary>
    /// <para> Class to a scene object through an optical system. </para>
    /// <para> Currently supported optical systems: Monochomatic, In-focus RGB, Multispectral. </para> 
    /// </summary>
    public class clsBlurredImage
    {
        private Bitmap originalImage;
        private Bitmap blurredImage;
        private clsMultispectralImage blurredChannels;

        private List<double[,]> obj;
        private List<double[,]> image;

        private clsPupilFunction pupilFunction;
        private clsPointSpreadFunction psf;
        private clsOpticalTransferFunction otf;

        private BlurredImageType imageForm;
        private BlurredPSFType psfForm;

        /// <summary>
        /// Angular size per PSF sample, taken from the PSF; ScaleImage reads it to fit the image to
        /// that size.
        /// </summary>
        double scale;
        private clsVisualAcuity visualAcuity;

        /// <summary>
        /// Constructor class to apply spectral PSF to an image.
        /// </summary>
        /// <param name="imageFile">Filename of original image object.</param>
        /// <param name="pupil">Pupil function of an eye with refractive errors.</param>
        /// <param name="imageType">Monochromatic, RGB, or Multispectral image.</param>
        /// <param name="psfType">Monochromatic, RGB, or Mutliispectral point spread function.</param>
        /// <param name="acuity">Angular subtense representing the visual acuity of the eye</param>
        public clsBlurredImage(string imageFile, clsPupilFunction pupil, BlurredImageType imageType, BlurredPSFType psfType, clsVisualAcuity acuity)
        {
            imageForm = imageType;
            psfForm = psfType;
            visualAcuity = acuity;

            pupilFunction = pupil;
            // The PSF, scale and OTF must be set before ScaleImage, which reads both scale and
            // visualAcuity.
            psf = new clsPointSpreadFunction(pupilFunction);

            scale = psf.Scale;

            otf = new clsOpticalTransferFunction(psf);

            originalImage = ScaleImage(imageFile);

            obj = new List<double[,]>();
            image = new List<double[,]>();
        }

        /// <summary>
        /// Constructor calss to apply a spectral PSF to an image.
        /// </summary>
        /// <param name="imageFile">Filename of original image object.</param>
        /// <param name="PSF">Spectral PSF of the optical system. </param>
        /// <param name="imageType">Monochromatic, RGB, or Multispectral image.</param>
        /// <param name="psfType">Monochromatic, RGB, or Mutliispectral point spread function.</param>
        /// <param name="acuity">Angular subtense representing the visual acuity of the eye</param>
        public clsBlurredImage(string imageFile, clsPointSpreadFunction PSF, BlurredImageType imageType, BlurredPSFType psfType, clsVisualAcuity acuity)
        {
            HandleBlurredImage(imageFile, PSF, imageType, psfType, acuity, false);
        }

        public clsBlurredImage(string imageFile, clsPointSpreadFunction PSF, BlurredImageType imageType, BlurredPSFType psfType, clsVisualAcuity acuity, bool scalePSF)
        {
            HandleBlurredImage(imageFile, PSF, imageType, psfType, acuity, scalePSF);
        }

        /// <summary>
        /// With scalePSF the PSF is resampled to the acuity scale and the image loads unscaled;
        /// without it the image is resampled to fit the PSF scale.
        /// </summary>
        public void HandleBlurredImage(string imageFile, clsPointSpreadFunction PSF, BlurredImageType imageType, BlurredPSFType psfType, clsVisualAcuity acuity, bool scalePSF)
        {
            if(scalePSF)
            {
                imageForm = imageType;
                psfForm = psfType;
                visualAcuity = acuity;

                // ScalePSF writes over the caller's PSF data and Scale in place, so the caller's
                // object changes too.
                psf = ScalePSF(PSF);
                scale = psf.Scale;
                otf = new clsOpticalTransferFunction(psf);

                originalImage = new Bitmap(imageFile);
            }
            else
            {
                imageForm = imageType;
                psfForm = psfType;
                visualAcuity = acuity;

                psf = PSF;
                scale = psf.Scale;
                otf = new clsOpticalTransferFunction(psf);

                originalImage = ScaleImage(imageFile);
            }
            
            obj = new List<double[,]>();
            image = new List<double[,]>();
        }

        /// <summary>
        /// Constructor calss to apply a spectral PSF to an image.
        /// </summary>
        /// <param name="imageFile">Filename of original image object.</param>
        /// <param name="PSF">Spectral PSF of the optical system. </param>
        /// <param name="imageType">Monochromatic, RGB, or Multispectral image.</param>
        /// <param name="psfType">Monochromatic, RGB, or Mutliispectral point spread function.</param>
        public clsBlurredImage(string imageFile, clsPointSpreadFunction PSF, BlurredImageType imageType, BlurredPSFType psfType)
        {
            imageForm = imageType;
            psfForm = psfType;

            psf = PSF;

            scale = psf.Scale;

            otf = new clsOpticalTransferFunction(psf);
            // Loaded as is, with no acuity scaling, since this overload has no acuity.
            originalImage = new Bitmap(imageFile);

            obj = new List<double[,]>();
            image = new List<double[,]>();
        }


        /// <summary>
        /// Constructor calss to apply a spectral PSF to an image.
        /// </summary>
        /// <param name="obj">Original image object.</param>
        /// <param name="PSF">Spectral PSF of the optical system. </param>
        /// <param name="imageType">Monochromatic, RGB, or Multispectral image.</param>
        /// <param name="psfType">Monochromatic, RGB, or Mutliispectral point spread function.</param>
        public clsBlurredImage(double[,] obj, clsPointSpreadFunction PSF, BlurredImageType imageType, BlurredPSFType psfType)
        {
            imageForm = imageType;
            psfForm = psfType;

            psf = PSF;

            scale = psf.Scale;

            otf = new clsOpticalTransferFunction(psf);

            // The array parameter hides the field; only the bitmap is kept, and this.obj starts
            // empty.
            originalImage = clsImage.Double2Bitmap(obj);

            this.obj = new List<double[,]>();
            image = new List<double[,]>();
        }

        public clsMultispectralImage BlurredChannels
        {
            get { return blurredChannels; }
        }

        /// <summary>
        /// List of blurred images; one for each spectral otf.
        /// Each image is monchromatic.
        /// </summary>
        public List<double[,]> Image
        {
            get { return image; }
        }

        public Bitmap OriginalImage
        {
            get { return originalImage; }
        }
        public Bitmap BlurredImage
        {
            get { return blurredImage; }
        }


        /// <summary>
        /// Apply a multispectral optical system to a monochromatic, RGB, or multispectral object.
        /// <para>For a monochromatic object, an RGB bitmap image file is loaded as a grayscale image.</para>
        /// <para>Convolutions are processed on a single channel image with no image reassembly necessary.</para>
        /// <para>For RGB and multispectral images, the image is simulated image preserving the color profile of the original.</para>
        /// <para>
        ///  1) Load an RGB bitmap image file.
        ///  2) Scale the image for the visual acuity of the patient.
        ///  3) Apply a spectral PSF for the optical otf to the image.
        /// </para>
        /// </summary>
        public void BlurImage()
        {

            double[,] gray=null;
            int width;
            int height;
            clsRGB[] rgb = null;
            double[,] Y = null;
            
            switch (imageForm)
            {
                case BlurredImageType.monoImage:
                    switch (psfForm)
                    {
                        case BlurredPSFType.monoPSF:
                            // Convert a bitmap RGB image to double-level channels
                            Y = clsImage.Bitmap2Double(originalImage, ChannelType.Green);
                            // Rescales 8-bit green (0 to 255) to 0 to 100 so it can serve as
                            // luminance Y for the colour conversion.
                            Y = clsImage.Scale(Y, 100.0 / 255.0);
                            obj.Add(Y);
                            // obj[0] is read, which holds the new array only on the first call; on
                            // later calls the lists keep growing and an older entry is used.
                            gray = FourierProcess(obj[0], otf.OTF[0]);

                            image.Add(gray);

                            width = gray.GetLength(0);
                            height = gray.GetLength(1);
                            rgb = new clsRGB[width * height];
                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                   // Shown as grey at the D65 white point (x 0.31271, y 0.32902).
                                   clsXYZ XYZ = clsColor.xyY2XYZ(0.31271, 0.32902, gray[i, j], CIEStandardObserver.TwoDegree);
                                   rgb[j * width + i] = clsColor.XYZ2RGB(XYZ);
                                }
                            }

                            blurredImage = clsImage.RGB2Bitmap(rgb, width, height);
                           
                            break;
                        case BlurredPSFType.polyPSF:
                            // Convert a bitmap RGB image to double-level channels
                            Y = clsImage.Bitmap2Double(originalImage, ChannelType.Green);
                            Y = clsImage.Scale(Y, 100.0 / 255.0);
                            obj.Add(Y);

                            // The total returned here is not kept.
                            clsArray.Total(psf.PSF[0]);
                             
                            clsOpticalTransferFunction OTF = new clsOpticalTransferFunction(psf);
                            gray = FourierProcess(obj[0], OTF.OTF[0]);

                            image.Add(gray);

                            width = gray.GetLength(0);
                            height = gray.GetLength(1);
                            rgb = new clsRGB[width * height];
                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                    clsXYZ XYZ = clsColor.xyY2XYZ(0.31271, 0.32902, gray[i, j], CIEStandardObserver.TwoDegree);
                                    rgb[j * width + i] = clsColor.XYZ2RGB(XYZ);
                                }
                            }

                            blurredImage = clsImage.RGB2Bitmap(rgb, width, height);
 

                            break;
                        case BlurredPSFType.multispectralPSF:

                            // Convert a bitmap RGB image to double-level channels
                            clsColorVisionData cv = new clsColorVisionData();
                            Y = clsImage.Bitmap2Double(originalImage, ChannelType.Green);
                            // Simulate an illuminating spectrum, then scale the original images
                            // prior to filtering.
                            clsSpectrumData D65 = cv.Get(ColorVisionDataTypes.CIE_Illuminant_D65);
                            for (int i = 0; i < otf.OTF.Count; i++)
                            {
                                // Weights each wavelength by D65 power; this local hides the scale
                                // field.
                                double scale = D65.GetSpectralData(otf.Lambda[i]);
                                obj.Add(clsImage.Scale(Y, scale / 255.0));
                                gray = FourierProcess(obj[i], otf.OTF[i]);
                                image.Add(gray);
                            }

                            // Assumes evenly spaced wavelengths and at least two of them: start is
                            // Lambda[0], step is Lambda[1] - Lambda[0].
                            blurredChannels = new clsMultispectralImage(image, otf.Lambda[0], otf.Lambda[1] - otf.Lambda[0]);
                            
                            width = image[0].GetLength(0);
                            height = image[0].GetLength(1);
                            rgb = new clsRGB[width * height];

                            int nL = otf.Lambda.Count;
                            List<clsSpectrumData> S = new List<clsSpectrumData>();
                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                    // Builds one spectrum per pixel in row-major order, matching
                                    // the j*width+i layout used for the RGB array.
                                    clsPoint2D[] points = new clsPoint2D[nL];
                                    for (int k = 0; k < nL; k++)
                                    {
                                        points[k] = new clsPoint2D(otf.Lambda[k], image[k][i, j]);
                                    }
                                    S.Add(new clsSpectrumData(points));
                                }
                            }
                            clsXYZ[] XYZA = clsXYZ.Spectrum2XYZ(S, CIEStandardObserver.TwoDegree, D65);

                            clsRGB[] RGB = new clsRGB[width * height];
                            for (int j = 0; j < height; j++)
                            {
                                for (int i = 0; i < width; i++)
                                {
                                    RGB[j * width + i] = clsColor.XYZ2RGB(XYZA[j * width + i]);
                                }
                            }
                            blurredImage = clsImage.RGB2Bitmap(RGB, width, height);
                            break;
                        case BlurredPSFType.rgbPSF:
                            break;
                        default:
                            break;
                    }
                    break;
                case BlurredImageType.rgbImage:
                    break;
                case BlurredImageType.multispectralImage:
                    break;
                default:
                    break;
            }

            return;
        } // end of BlurImage()

        private Bitmap ScaleImage(string imageFile)
        {
            // Fixed viewing distance used in the field-of-view sum.
            int dist = 160;
            // Open the image
            Bitmap b = new Bitmap(imageFile);
            int imageWidth = b.Width;
            int imageHeight = b.Height;

            // Compare degrees per pixel of the image to the degrees subtended per pixel
            // of the absolute function capable of being resolved by the eye.
            double FOVWidth = 0.2 * (double)dist * scale;
            // A ratio above 1 enlarges the image and crops its centre; below 1 shrinks it and pads
            // back to full size.
            double scaleFactor = visualAcuity.StrokeAngle / (FOVWidth);

            if (scaleFactor != 1.0)
            {
                // Rescale the each image chanel for the visual acuity of the eye.
                b = clsImage.Resample(b, (int)Math.Round(scaleFactor * (double)imageWidth), (int)Math.Round(scaleFactor * (double)imageHeight), ResamplingType.CubicBSpline);

                if (scaleFactor > 1.0)
                {
                    // Crop the middle of the scaled original image to form an full
                    // size image. This mimics zooming in on the original image.
                    int x1 = (int)Math.Round(0.5 * (scaleFactor - 1.0) * (double)imageWidth);
                    int x2 = x1 + imageWidth - 1;
                    int y1 = (int)Math.Round(0.5 * (scaleFactor - 1.0) * (double)imageHeight);
                    int y2 = y1 + imageHeight - 1;
                    b = clsImage.Crop(b, x1, x2, y1, y2);
                }
                else
                {
                    // Embed the scale image in its background color. This mimics either
                    // zooming out on the image or pull a slightly objects closer.
                    Color c = b.GetPixel(0, 0);

                    b = clsImage.Double2Bitmap(clsImage.Embed(clsImage.Bitmap2Double(b, ChannelType.Green), imageWidth, imageHeight, c.G), false);
                }
            }

            return b;
        }

        private clsPointSpreadFunction ScalePSF(clsPointSpreadFunction psf)
        {
            int psfSize = psf.PSF[0].GetLength(0);
            // Compare degrees per pixel of the image to the degrees subtended per pixel
            // of the absolute function capable of being resolved by the eye.
            double originalAngularScale = psf.Scale;
            double angularScale = visualAcuity.ArcMinAcuity;

            // For example, a PSF at 0.5 arcmin per sample and a 1 arcmin acuity gives 0.5, so the
            // PSF shrinks by half and is padded back.
            double scaleFactor = originalAngularScale / angularScale;

            foreach (double[,] channel in psf.PSF)
            {
            System.Drawing.Bitmap b = clsImage.Resample(clsImage.Double2Bitmap(channel, true), (int)Math.Round(scaleFactor * (double)psfSize), (int)Math.Round(scaleFactor * (double)psfSize), ResamplingType.CubicBSpline);
            double[,] X2 = clsImage.Bitmap2Double(b, ChannelType.Green);

            if (scaleFactor > 1.0)
            {
                // Crop the middle of the scaled original image to form an full
                // size image. This mimics zooming in on the original image.
                int x1 = (X2.GetLength(0) - psfSize) / 2;
                int x2 = x1 + psfSize - 1;
                // Uses GetLength(0) for rows too; this relies on a square PSF.
                int y1 = (X2.GetLength(0) - psfSize) / 2;
                int y2 = y1 + psfSize - 1;
                X2 = clsImage.Crop(X2, x1, x2, y1, y2);
            }
            if (scaleFactor < 1.0)
            {
                // Embed the scaled image to restore the original size.
                X2 = clsImage.Embed(X2, psfSize, psfSize);
            }

            // Copies back into each PSF channel at the original size.
            for (int j = 0; j < psfSize; j++)
            {
                for (int i = 0; i < psfSize; i++)
                {
                    channel[i, j] = X2[i, j];
                }
            }
            }
            
            psf.Scale = angularScale;

            return psf;
        }

        private double[,] FourierProcess(double[,] sceneObject, clsComplex[,] otfSystem)
        {
            clsComplex[,] objSpec = clsFourier.FFT(sceneObject, TransformDirection.Forward, true);
            return FourierProcess(objSpec, otfSystem);
        }

        private double[,] FourierProcess(clsComplex[,] objSpec, clsComplex[,] otfSystem)
        {
            double[,] blurredImage;
            clsComplex[,] imgSpec = clsComplex.Multiply(objSpec, otfSystem);
            blurredImage = clsComplex.Modulus(clsFourier.FFT(imgSpec, TransformDirection.Backward, false));
            // The inverse FFT is run without normalisation, so this divides by N squared for an N
            // by N image.
            blurredImage = clsImage.Scale(blurredImage, 1.0 / Math.Pow((double)blurredImage.GetLength(0), 2.0));
            return blurredImage;
        }

    }
}
