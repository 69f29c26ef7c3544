using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Performs Principal Component Analysis on a data set.  Based off of methods described at http://www.cvl.isy.liu.se/ScOut/Study/PCAonColor.htm.   
    /// </summary>
    public class clsPrincipalComponents
    {
        /// <summary>
        /// matrix of the original data.
        /// </summary>
        GeneralMatrix originalData;
        /// <summary>
        /// vector of the mean vector.
        /// </summary>
        GeneralMatrix meanVector;
        /// <summary>
        /// matrix of the adjusted data.
        /// </summary>
        GeneralMatrix adjustedData;
        /// <summary>
        /// matrix of the eigenvectors.
        /// </summary>
        GeneralMatrix eigenVectors;
        /// <summary>
        /// matrix of the eigenvalues.
        /// </summary>
        GeneralMatrix eigenValues;
        /// <summary>
        /// value of the total energy.
        /// </summary>
        double totalEnergy;
        /// <summary>
        /// comment string
        /// </summary>
        string comment;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">original data.</param>
        public clsPrincipalComponents(List<clsVectorND> data)
        {            
            // Assumes at least one vector, since the length is taken from the first; every vector
            // must be at least this long, and extra entries are ignored.
            int numVectors = data.Count;
            int vecLength = data[0].Xn.Length;

            // Each row is one observation and each column one dimension, so the covariance
            // computed later is vecLength by vecLength.
            originalData = new GeneralMatrix(numVectors, vecLength);

            for (int i = 0; i < numVectors; i++)
            {
                for (int j = 0; j < vecLength; j++)
                {
                    originalData.SetElement(i, j, data[i].Xn[j]);
                }
            }

            // All derived state (mean, adjusted data, sorted eigenvectors and eigenvalues, total
            // energy) is built here, so the transform methods work only after this constructor.
            CalculatePCA();
        }

        /// <summary>
        /// Constructor, loads an existing PCA setup and data from the filename.
        /// </summary>
        /// <param name="filename">full path and filename</param>
        public clsPrincipalComponents(string filename)
        {
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader binReader = new BinaryReader(fileStream);
            // The header and comment are read before the version check, so a file whose header
            // does not match is still read this far and then leaves every matrix null.
            string header = binReader.ReadString();
            comment = binReader.ReadString();

            // The version double must equal exactly 1, matching the value Save writes; any other
            // value skips the body, so a later call on this object fails on null matrices.
            if (header == "PCA Analysis" && binReader.ReadDouble() == 1)
            {
                int D = binReader.ReadInt32();
                int P = binReader.ReadInt32();

                this.eigenValues = new GeneralMatrix(P, 1);
                // Eigenvectors are stored one per column, D rows by P columns, in the column-major
                // order that Save writes them.
                this.eigenVectors = new GeneralMatrix(D, P);
                this.meanVector = new GeneralMatrix(D, 1);

                // Only the model is restored from the file; originalData and adjustedData stay
                // null, so GetTransformedData and GetCompressedData cannot be used on a loaded
                // object.
                totalEnergy = binReader.ReadDouble();

                // read the mean vector.
                for (int i = 0; i < D; i++)
                {
                    double val = binReader.ReadDouble();
                    meanVector.SetElement(i, 0, val);
                }

                // read the eigenVectors
                for (int i = 0; i < P; i++)
                {
                    // The inner loop walks down one column, so the file holds eigenvector 0 in
                    // full, then eigenvector 1, matching the order Save uses.
                    for (int j = 0; j < D; j++)
                    {
                        double val = binReader.ReadDouble();
                        eigenVectors.SetElement(j, i, val);
                    }
                }

                // read the eigenValues
                for (int i = 0; i < D; i++)
                {
                    double val = binReader.ReadDouble();
                    eigenValues.SetElement(i, 0, val);
                }
            }

            // The reader and stream are closed only on the normal path; an exception while reading
            // leaves the file handle open until finalization.
            binReader.Close();
            fileStream.Dispose();
        }
        /// <summary>
        /// Matrix of the original data.
        /// </summary>
        public GeneralMatrix OriginalData
        {
            get { return this.originalData; }
            set { this.originalData = value; }
        }
        /// <summary>
        /// value of the total energy.
        /// </summary>
        public double TotalEnergy
        {
            get { return totalEnergy; }
        }

        /// <summary>
        /// Performs principal component analysis on the data.
        /// </summary>
        private void CalculatePCA()
        {
            // M is the number of dimensions (columns) and originalRows the number of samples.
            int M = originalData.ColumnDimension;
            int originalRows = originalData.RowDimension;
            // calculate the mean vector.
            meanVector = new GeneralMatrix(M, 1);

            for (int j = 0; j < M; j++)
            {
                double total = 0;
                for (int i = 0; i < originalRows; i++)
                {
                    total += originalData.GetElement(i, j);
                }
                // With zero rows this divides by zero and the mean becomes NaN.
                meanVector.SetElement(j, 0, total / (double)originalRows);
            }
            // calculate the adjusted data.
            adjustedData = new GeneralMatrix(originalRows, M);

            for (int i = 0; i < originalRows; i++)
            {
                for (int j = 0; j < M; j++)
                {
                    // Centering each column on its mean is required so the covariance and
                    // projections are about the mean; Project and Reconstruct subtract and add the
                    // same meanVector.
                    adjustedData.SetElement(i, j, originalData.GetElement(i, j) - meanVector.GetElement(j, 0));
                }
            }

            // calculate the covariance matrix.  Note that this is a square symmetric matrix
            GeneralMatrix cov = new GeneralMatrix(M, M);

            // first fill the diagonal entries.
            for (int i = 0; i < M; i++)
            {
                double[] dataStream = new double[originalRows];
                for (int j = 0; j < originalRows; j++)
                {
                    dataStream[j] = adjustedData.GetElement(j, i);
                }

                // Corrected (sample) variance divides by n-1, so at least two rows are needed for
                // a finite result.
                cov.SetElement(i, i, clsStatistics.Variance(dataStream, VarianceType.corrected));
            }
            // fill in the non-diagonal entries
            for (int j = 0; j < M - 1; j++)
            {
                for (int k = j + 1; k < M; k++)
                {
                    double[] data1 = new double[originalRows];
                    double[] data2 = new double[originalRows];

                    for (int i = 0; i < originalRows; i++)
                    {
                        data1[i] = adjustedData.GetElement(i, k);
                        data2[i] = adjustedData.GetElement(i, j);
                    }

                    cov.SetElement(k, j, clsStatistics.Covariance(data1, data2, VarianceType.corrected));
                    cov.SetElement(j, k, cov.GetElement(k, j));
                }
            }

            // The covariance is symmetric, so its eigenvalues are real and only RealEigenvalues is
            // read.
            EigenvalueDecomposition decomposition = cov.Eigen();

            GeneralMatrix eigenvectors = decomposition.GetV();
            double[] values = decomposition.RealEigenvalues;

            // sort the eigenvectors in descreasing order of the 
            // eigenvalue
            clsSorting sort = new clsSorting();
            // QuickSort sorts ascending and records SortedIndices into the original order; the
            // copy below reverses that to give descending eigenvalues.
            sort.QuickSort(values);

            // sorted results put into the appropriately named matrices.
            eigenVectors = new GeneralMatrix(eigenvectors.RowDimension, eigenvectors.ColumnDimension);
            eigenValues = new GeneralMatrix(values.Length, 1);

            for (int i = 0; i < eigenvectors.ColumnDimension; i++)
            {
                // Writing to ColumnDimension-1-i puts the largest eigenvalue at index 0. For
                // example, with sorted values {0.1, 0.5, 2.0}, 2.0 goes to row 0 and 0.1 to row 2.
                eigenValues.SetElement(eigenvectors.ColumnDimension - 1 - i, 0, values[sort.SortedIndices[i]]);
                for (int j = 0; j < eigenvectors.RowDimension; j++)
                {
                    // Each eigenvector column moves with the same index as its eigenvalue so
                    // column k stays paired with eigenValues[k].
                    eigenVectors.SetElement(j, eigenvectors.ColumnDimension - 1 - i, eigenvectors.GetElement(j, sort.SortedIndices[i]));
                }
            }

            // calculate the total energy in the eigenvectors
            totalEnergy = 0;
            // The total is the trace of the covariance, the sum of all eigenvalues;
            // CumulativeEnergy divides by it, so an all-constant data set gives zero and NaN
            // fractions.
            for (int i = 0; i < values.Length; i++)
            {
                totalEnergy += eigenValues.GetElement(i, 0);
            }
        }

        /// <summary>
        /// Gets the data in the new coordinate system.
        /// </summary>
        /// <param name="numEigenvectors">number of eigenvectors to use for the transform.</param>
        /// <returns></returns>
        public GeneralMatrix GetTransformedData(int numEigenvectors)
        {
            // Keeps the first numEigenvectors columns, which hold the largest eigenvalues;
            // numEigenvectors must be between 1 and M. The result has one row per sample and one
            // column per component.
            GeneralMatrix results = eigenVectors.GetMatrix(0, eigenVectors.RowDimension - 1, 0, numEigenvectors - 1).Transpose() * adjustedData.Transpose();

            return results.Transpose();
        }
        /// <summary>
        /// Gets the compressed version of the data.  Note should be 
        /// transpose of original data storage.
        /// </summary>
        /// <param name="numEigenvectors">number of eigenvectors to use.</param>
        /// <returns></returns>
        public GeneralMatrix GetCompressedData(int numEigenvectors)
        {
            // Eigenvectors from a symmetric matrix are orthonormal, so the transpose of the
            // truncated basis serves as its inverse for mapping back.
            GeneralMatrix invV = eigenVectors.GetMatrix(0, eigenVectors.RowDimension - 1, 0, numEigenvectors - 1).Transpose();

            GeneralMatrix res = GetTransformedData(numEigenvectors) * invV;

            int rowDim = res.RowDimension;
            int colDim = res.ColumnDimension;

            for (int i = 0; i < colDim; i++)
            {
                for (int j = 0; j < rowDim; j++)
                {
                    // Adding the mean back undoes the centering, so the output is in the original
                    // data units; with all M components it reproduces the original data up to
                    // rounding.
                    res.SetElement(j, i, res.GetElement(j, i) + meanVector.GetElement(i, 0));
                }
            }

            return res;
        }
        /// <summary>
        /// Gets the cumulative energy of the eigenvectors as a double array.
        /// </summary>
        public double[] CumulativeEnergy()
        {
            double[] results = new double[eigenVectors.ColumnDimension];

            double previous = 0;
            for (int k = 0; k < results.Length; k++)
            {
                // Each entry is the fraction of total variance captured by the first k+1
                // components. For example, eigenvalues {6, 3, 1} give {0.6, 0.9, 1.0}.
                results[k] = previous + eigenValues.GetElement(k, 0) / totalEnergy;
                previous = results[k];
            }

            return results;
        }
        /// <summary>
        /// Gets an eigenvector as a double array.
        /// </summary>
        /// <param name="eigenNumber">number of the eigenvector.</param>
        /// <returns></returns>
        public double[] GetEigenVector(int eigenNumber)
        {
            int rowDim = eigenVectors.RowDimension;
            double[] results = new double[rowDim];
            for (int k = 0; k < rowDim; k++)
            {
                results[k] = eigenVectors.GetElement(k, eigenNumber);
            }

            return results;
        }
        /// <summary>
        /// Gets the eigenvalues as a double array.
        /// </summary>
        /// <returns></returns>
        public double[] GetEigenValues()
        {
            // The count comes from the eigenvector rows (D), which equals the number of
            // eigenvalues only because the matrix is square.
            int rowDim = eigenVectors.RowDimension;
            double[] results = new double[rowDim];
            for (int k = 0; k < rowDim; k++)
            {
                results[k] = eigenValues.GetElement(k, 0);
            }

            return results;
        }
        /// <summary>
        /// Gets a particular eigenvalue.
        /// </summary>
        /// <param name="eigenNumber">number of the eigenvalue.</param>
        /// <returns></returns>
        public double GetEigenValue(int eigenNumber)
        {
            return eigenValues.GetElement(eigenNumber, 0);
        }
        /// <summary>
        /// Projects a data vector onto the eigenvectors.  
        /// </summary>
        /// <param name="data">data vector to project.</param>
        /// <param name="nEvectors">number of eigenvectors to use in the siible space</param>
        /// <returns></returns>
        public double[] Project(clsVectorND data, int nEvectors)
        {
            int rDim = eigenVectors.RowDimension;

            // the ith component of the coefficient vector for a
            // PCA space projection using n eigenvectors u_1...u_n is
            // c_i = Dot(data-v_m, u_i); where v_m is the mean vector.

            // calcualte the data - v_m, and store it in a clsVectorN.
            clsVectorND v = new clsVectorND(rDim);

            // The mean is copied into a vector so it can be subtracted from the data with
            // clsVectorND.Subtract; data must have the same length as the mean.
            for (int k = 0; k < rDim; k++)
            {
                v.Xn[k] = meanVector.GetElement(k, 0);
            }
            clsVectorND dminus = clsVectorND.Subtract(data, v);

            double[] results = new double[nEvectors];

            // now take the inner product with the eigenvectors.
            for (int i = 0; i < nEvectors; i++)
            {
                // Column i is the i-th principal direction; dotting the centered data with it
                // gives that coefficient, valid because the columns are unit length.
                clsVectorND ui = new clsVectorND(rDim);
                for (int k = 0; k < rDim; k++)
                {
                    ui.Xn[k] = eigenVectors.GetElement(k, i);
                }
                results[i] = clsVectorND.Dot(dminus, ui);
            }

            return results;
        }
        /// <summary>
        /// Reconstructs a data vector based off of its PCA projection coefficients.
        /// </summary>
        /// <param name="coefs">coefficients of the PCA projection.</param>
        /// <param name="nEvectors">number of eigenvectors used to construct the point.</param>
        public double[] Reconstruct(double[] coefs, int nEvectors)
        {
            int rDim = eigenVectors.RowDimension;
            double[] results = new double[rDim];

            // coefs must hold at least nEvectors values, in the same order that Project returns
            // them.
            for (int i = 0; i < nEvectors; i++)
            {
                for (int k = 0; k < rDim; k++)
                {
                    results[k] += coefs[i] * eigenVectors.GetElement(k, i);
                }
            }

            for (int k = 0; k < rDim; k++)
            {
                // The mean is added after summing the components, mirroring the subtraction done
                // in Project.
                results[k] += meanVector.GetElement(k, 0);
            }

            return results;
        }
        /// <summary>
        /// calcualtes the RMS error between the projection and reconstruction
        /// of the data versus the orginal data.
        /// </summary>
        /// <param name="coefs">coefficients of the PCA projection.</param>
        /// <param name="nEvectors">number of eigenvectors used to construct the point.</param>
        public double RMSError(double[] coefs, int nEvectors, clsVectorND data)
        {
            double[] tempResults = Reconstruct(coefs, nEvectors);

            double results = 0;

            // find (R-I)^2;
            for (int i = 0; i < tempResults.Length; i++)
            {
                // This is the Euclidean distance between the data and its reconstruction, without
                // dividing by the number of entries.
                results += (data.Xn[i] - tempResults[i]) * (data.Xn[i] - tempResults[i]);
            }
            // get square root of results.
            results = Math.Sqrt(results);

            return results;
        }
        /// <summary>
        /// saves the PCA setup and data.
        /// </summary>
        /// <param name="filename">full path and name of the file to save.</param>
        public void Save(string filename, string comment)
        {
            FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            BinaryWriter binWriter = new BinaryWriter(fileStream);

            string header = "PCA Analysis";
            double v = 1;
            // P equals D because every eigenvector is saved; the constructor that reads files
            // relies on this for the eigenvalue loop.
            int D = meanVector.RowDimension;
            int P = D;

            binWriter.Write(header);
            binWriter.Write(comment);
            // Written as a double and compared exactly with 1 when read, so it must stay a double
            // to keep files readable.
            binWriter.Write(v);
            binWriter.Write(D);
            binWriter.Write(P);

            binWriter.Write(totalEnergy);

            // write the mean vector
            for (int i = 0; i < D; i++)
            {
                double val = meanVector.GetElement(i, 0);
                binWriter.Write(val);
            }

            // write the eigenvectors
            for (int i = 0; i < P; i++)
            {
                for (int j = 0; j < D; j++)
                {
                    double val = eigenVectors.GetElement(j, i);
                    binWriter.Write(val);
                }
            }
            // store the eigen
            for (int i = 0; i < D; i++)
            {
                double val = eigenValues.GetElement(i, 0);
                binWriter.Write(val);
            }

            // Streams are closed only when writing succeeds; an exception leaves the file open and
            // partly written.
            binWriter.Close();
            fileStream.Dispose();
        }
    }
}
