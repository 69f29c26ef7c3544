/*
 * Lays a set of vectors, or images, out on a plane. HandleDiffusion scales every vector to unit
 * length and fills a symmetric kernel with exp(−(1 − cos θ)) for each pair. It then scales each
 * row to sum to 1, eigen-decomposes the result, and takes the eigenvectors of the second and third
 * largest eigenvalues as each input's x and y. The bitmap constructor turns each image's green
 * channel into a vector, runs the same steps, and pastes every image's green pixels into a 601×601
 * canvas centred on its point. Image stays null when the vector constructor is used.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

namespace Theta
{
    public class clsGeometricDiffusion
    {
        DotNetMatrix.GeneralMatrix diffusionMatrix;
        clsPoint2D[] newPts;
        DotNetMatrix.GeneralMatrix eigenVectors;
        double[] eigenValues;
        double[,] image;

        public clsGeometricDiffusion(List<clsVectorND> xi)
        {
            /// <Remarks>
            /// This constructor is used to find the eigenvalues and eigenvectors
            /// in the xi vector.
            /// </Remarks>
            HandleDiffusion(xi);
        }

        public clsGeometricDiffusion(List<Bitmap> images)
        {
            /// <remarks>
            /// This constructor uses clsGeometricDiffusion to generate a 
            /// 2D map from images.
            /// </remarks>

            List<clsVectorND> vectors = new List<clsVectorND>();
            for (int i = 0; i < images.Count; i++)
            {
                clsVectorND v = new clsVectorND(clsImage.Bitmap2DoubleVector(images[i], ChannelType.Green));
                vectors.Add(v);
            }

            HandleDiffusion(vectors);

            // Coordinates from −1 to 1 map onto 0 to 600, so X = 0 lands on column 300. Y is
            // flipped, so Y = 1 lands on row 0. Points outside that range put images partly or
            // wholly off the canvas, and the bounds test drops those pixels.
            int dim = 601;
            image = new double[dim, dim];

            for (int i = 0; i < images.Count; i++)
            {
                // Every image is pasted using the first image's size, so each image must be at
                // least that large.
                int w = images[0].Width;
                int h = images[0].Height;
                int x = (int)Math.Round(0.5 * (newPts[i].X + 1.0) * (dim - 1));
                int y = (int)Math.Round(0.5 * (1.0 - newPts[i].Y) * (dim - 1));
                for (int a = 0; a < w; a++)
                {
                    for (int b = 0; b < h; b++)
                    {
                        Color c = images[i].GetPixel(a, b);
                        // Only cells still at 0 are written, so where images overlap the earlier
                        // one is kept. A green value of 0 leaves its cell open for later images.
                        if (x - w / 2 + a >= 0 && x - w / 2 + a < dim && y - h / 2 + b >= 0 && y - h / 2 + b < dim
                            && image[x - w / 2 + a, y - h / 2 + b] == 0)
                        {
                            image[x - w / 2 + a, y - h / 2 + b] = c.G;
                        }
                    }
                }

            }
        }
        
        public double[,] Image
        {
            get { return image; }
        }

        public DotNetMatrix.GeneralMatrix DiffusionMatrix
        {
            get { return diffusionMatrix; }
        }

        public clsPoint2D[] NewPts
        {
            get { return newPts; }
        }

        private void HandleDiffusion(List<clsVectorND> xi)
        {
            int n = xi.Count;
            diffusionMatrix = new DotNetMatrix.GeneralMatrix(n, n);
            List<clsVectorND> vPrimed = new List<clsVectorND>();
            for (int i = 0; i < n; i++)
            {
                vPrimed.Add(clsVectorND.UnitVector(xi[i]));
            }

            for (int i = 0; i < n; i++)
            {
                // For any nonzero vector the unit vector dotted with itself is 1, so the diagonal
                // is exp(0) = 1.
                double elem_ii = clsVectorND.Dot(vPrimed[i], vPrimed[i]);
                elem_ii = Math.Exp(-(1.0 - elem_ii) / (1.0));
                diffusionMatrix.SetElement(i, i, elem_ii);
            }

            for (int i = 1; i < n; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    // Example: orthogonal vectors give exp(−1) ≈ 0.368, opposite ones exp(−2) ≈
                    // 0.135, and identical directions give 1.
                    double t = clsVectorND.Dot(vPrimed[i], vPrimed[j]);
                    t = Math.Exp(-(1.0 - t));
                    diffusionMatrix.SetElement(i, j, t);
                    diffusionMatrix.SetElement(j, i, t);
                }
            }

            // After this step each row sums to 1, which makes the constant vector an eigenvector
            // with eigenvalue 1.
            for (int i = 0; i < n; i++)
            {
                double sum = 0;
                for (int j = 0; j < n; j++)
                {
                    sum += diffusionMatrix.GetElement(i, j);
                }
                for (int j = 0; j < n; j++)
                {
                    diffusionMatrix.SetElement(i, j, diffusionMatrix.GetElement(i, j) / sum);
                }
            }

            DotNetMatrix.EigenvalueDecomposition ed = diffusionMatrix.Eigen();
            eigenVectors = ed.GetV();
            eigenValues = ed.RealEigenvalues;

            int[] order = new int[n];
            for (int i = 0; i < n; i++)
            {
                order[i] = i;
            }
            // order[k] becomes the column index of the k-th largest eigenvalue; the eigenvector
            // columns themselves stay in their original order.
            Array.Sort(order, (a, b) => eigenValues[b].CompareTo(eigenValues[a]));

            // The largest-eigenvalue column is skipped as the trivial constant direction; at least
            // three inputs are needed for the next two to exist.
            double lambda1 = eigenValues[order[1]];
            clsVectorND p1 = new clsVectorND(n);
            for (int i = 0; i < n; i++)
            {
                p1.Xn[i] = eigenVectors.GetElement(i, order[1]);
            }

            double lambda2 = eigenValues[order[2]];
            clsVectorND p2 = new clsVectorND(n);
            for (int i = 0; i < n; i++)
            {
                p2.Xn[i] = eigenVectors.GetElement(i, order[2]);
            }

            double[] x = new double[n];
            double[] y = new double[n];
            newPts = new clsPoint2D[n];
            for (int i = 0; i < n; i++)
            {
                x[i] = (p1.Xn[i]);
                y[i] = (p2.Xn[i]);
                newPts[i] = new clsPoint2D(x[i], y[i]);
            }
        }

        /// <summary>
        /// Writes the first num eigenvalues on one tab-separated line, then one line per row of the
        /// eigenvector matrix holding its first num columns. These follow the decomposition's own
        /// column order, not the sorted order, and num must not exceed the input count.
        /// FileMode.Create replaces an existing file.
        /// </summary>
        public void Save(string filename, int num)
        {
            /// <remarks>
            /// This function saves the eigenvalues and eigenvectors
            /// in the filename.
            /// </remarks>

            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            string text = "";
            for (int i = 0; i < num; i++)
            {
                text += string.Format("{0}\t", eigenValues[i]);
            }
            sw.WriteLine(text);

            for (int i = 0; i < eigenVectors.RowDimension; i++)
            {
                text = "";
                for (int j = 0; j < num; j++)
                {
                    text += string.Format("{0}\t", eigenVectors.GetElement(i, j));
                }
                sw.WriteLine(text);
            }
            sw.Close();
            fs.Dispose();

        }
    }
}
