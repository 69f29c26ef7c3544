using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    /// <summary>This class performs analysis of PSF measurement data using support vector machine (SVM) techniques. The class provides a number of methods for computing SVM coefficients, fitting psf data with SVM, analyzing higher kernal SVMs.</summary>
    public class clsSupportVectorMachine
    {
        /// <summary>The types of observations * 1/2*(classIndex+1)</summary>
        private clsVectorND yi;

        /// <summary>The measured data points for the training set</summary>
        private List<clsVectorND> data;
        /// <summary>The Kernel mapping type</summary>
        private SVMKernelType type;

        /// <summary>The linear SVM mean vector</summary>
        private clsVectorND mu;

        /// <summary>The kernel matrix [yi*yj(xi*xj)]</summary>
        private double[,] kernel;

        /// <summary>The number of parameters, equal to the number of samples</summary>
        private double[] alpha;
        /// <summary>The fixed parameter lambda, used to contrain a</summary>
        private double lambda0;

        /// <summary>Constructor</summary>
        /// <param name="dataValues">a list of clsVectonND objects containing the measurements, the independenet
        /// variables (predictors)</param>
        /// <param name="group">A vector whose elements are the measurement type</param>
        public clsSupportVectorMachine(List<clsVectorND> dataValues, clsVectorND group)
        {
            // yi holds one class label per sample, in the same order as dataValues; every later
            // loop indexes both with the same j.
            yi = group;
            // The list is kept by reference, so changing it after LoadLinearKernel leaves kernel,
            // mu and alpha out of step with data.
            data = dataValues;
        }

        /// <summary>The SVM mean vector</summary>
        public clsVectorND Mu
        {
            get { return mu; }
        }

        /// <summary>Derived SVM score cut-off value</summary>
        public double bHat
        {
            get
            {
                // This sum of alpha times label is returned as the cut-off; it needs Relax or
                // Relax0 to have run first, or alpha is null.
                double sum = 0.0;
                for (int j = 0; j < alpha.Length; j++)
                {
                    sum += alpha[j] * yi.Xn[j];
                }

                return sum;
            }
        }

        /// <summary>Derived w score vector</summary>
        public clsVectorND wHat
        {
            get
            {
                // The length comes from the first sample, so every sample must share that
                // dimension and the list must not be empty.
                var w = new clsVectorND(data[0].Xn.Length);
                for (int i = 0; i < w.Length; i++)
                {
                    double sum = 0.0;
                    for (int j = 0; j < alpha.Length; j++)
                    {
                        // The data are centred on mu here as they are in the kernel, so
                        // LoadLinearKernel must have run before this getter.
                        sum += alpha[j] * yi.Xn[j] * (data[j].Xn[i] - mu.Xn[i]);
                    }

                    w.Xn[i] = sum;
                }

                return w;
            }
        }

        /// <summary>Setup the kernel using the linear SVM approach</summary>
        public void LoadLinearKernel()
        {
            // This must run before Relax, Relax0 or Predict, all of which read the kernel matrix.
            type = SVMKernelType.Linear;
            int nData = data.Count;
            int nWavefront = data[0].Xn.Length;

            // compute the mean model
            mu = new clsVectorND(nWavefront);
            for (int i = 0; i < nData; i++)
            {
                for (int j = 0; j < nWavefront; j++)
                {
                    mu.Xn[j] += data[i].Xn[j];
                }
            }

            for (int j = 0; j < nWavefront; j++)
            {
                // With no samples nData is zero and every mean becomes NaN; data[0] above would
                // already have thrown.
                mu.Xn[j] = mu.Xn[j] / nData;
            }

            // now compute the kernel matrix (symmetric so only need upper or lower half)
            kernel = new double[nData, nData];
            for (int i = 0; i < nData; i++)
            {
                // Starting j at i fills the upper triangle once and mirrors it, halving the dot
                // products; the diagonal is set when j equals i.
                for (int j = i; j < nData; j++)
                {
                    var di = clsVectorND.Subtract(data[j], mu);
                    var wt = clsVectorND.Subtract(data[i], mu);
                    kernel[j, i] = clsVectorND.Dot(di, wt);
                    kernel[i, j] = kernel[j, i];
                }
            }
        }

        /// <summary>Optimizes the SVM parameter using successive over relaxation.</summary>
        /// <param name="iterations">The number of iterations to do, typically a few hundred</param>
        /// <param name="lambda">a fixed parameter which controls the flexibility of the characteristic
        /// vector.</param>
        /// <param name="omega">A step size like parameter</param>
        /// <returns>Delta between the last value of the coefficient vector and the current one (a?). Change
        /// is computed as the sum of the delta squared</returns>
        public double[] Relax(int iterations, double lambda, double omega)
        {
            // Each call starts alpha again from zeros, so earlier results are never carried over.
            lambda0 = lambda;
            var delta = new double[iterations];
            int n = data.Count;
            alpha = new double[n];  // The a coefficients of the model
            var alphap = new double[n];
            var sumfactor = new double[n];

            // The fixed seed makes the shuffles, and so the result, repeat from run to run for the
            // same inputs.
            var rand = new Random(21);

            for (int i = 0; i < iterations; i++)
            {
                for (int j = 0; j < alpha.Length; j++)
                {
                    alphap[j] = alpha[j];
                }

                var sorting = new clsSorting();
                // The sort only fills SortedIndices; alpha itself is read through those indices
                // below and keeps its order.
                sorting.QuickSort(alpha);

                int val;
                // val ends at the first index whose alpha is not zero, so the zero coefficients
                // sit ahead of it.
                for (val = 0; val < (n); val++)
                {
                    if (alpha[sorting.SortedIndices[val]] != 0) break;
                }

                // Only the nonzero part is shuffled, and the loop stops short of the last two
                // positions.
                for (int j = val; j < n - 2; j++)
                {
                    int k = rand.Next(j, n);
                    int temp = sorting.SortedIndices[j];
                    sorting.SortedIndices[j] = sorting.SortedIndices[k];
                    sorting.SortedIndices[k] = temp;
                }

                for (int j = 0; j < n; j++)
                {
                    int Ij = sorting.SortedIndices[j];
                    double sum = 0.0;
                    // The sum covers only positions from val on, and alpha at a zero position adds
                    // nothing anyway.
                    for (int k = val; k < n; k++)
                    {
                        int Ik = sorting.SortedIndices[k];
                        // Adding 1 to the kernel folds a constant offset into the model, the same
                        // +1 used in Predict.
                        sum += (kernel[Ij, Ik] + 1) * yi.Xn[Ik] * alpha[Ik];
                    }

                    alpha[Ij] = alpha[Ij] - (omega / (kernel[Ij, Ij] + 1)) * (yi.Xn[Ij] * sum - 1.0f);
                    // Each step clamps alpha into [0, lambda].
                    alpha[Ij] = Math.Max(0.0, Math.Min(lambda, alpha[Ij]));

                    // A coefficient at a zero position that becomes nonzero is swapped to just
                    // ahead of val, which widens the active range for the following j.
                    if ((j < val) && (alpha[Ij] != 0))
                    {
                        int temp = sorting.SortedIndices[--val];
                        sorting.SortedIndices[val] = sorting.SortedIndices[j];
                        sorting.SortedIndices[j] = temp;
                    }
                }

                sorting = new clsSorting();
                sorting.QuickSort(alpha);

                for (val = 0; val < n; val++)
                {
                    if (alpha[sorting.SortedIndices[val]] != 0) break;
                }

                int imax;
                for (imax = val; imax < n; imax++)
                {
                    // imax ends at the first coefficient exactly equal to lambda; coefficients
                    // held at that bound are treated as fixed in the inner passes.
                    if (alpha[sorting.SortedIndices[imax]] == lambda) break;
                }
                for (int j = val; j < (imax - 2); j++)
                {
                    int k = rand.Next(j, imax);
                    int temp = sorting.SortedIndices[j];
                    sorting.SortedIndices[j] = sorting.SortedIndices[k];
                    sorting.SortedIndices[k] = temp;
                }

                for (int j = val; j < imax; j++)
                {
                    int Ij = sorting.SortedIndices[j];
                    double sum = 0.0;
                    for (int k = imax; k < n; k++)
                    {
                        int Ik = sorting.SortedIndices[k];
                        sum += (kernel[Ij, Ik] + 1) * yi.Xn[Ik] * alpha[Ik];
                    }

                    // The pull from the coefficients at the bound is computed once and reused by
                    // every pass of the loop below.
                    sumfactor[j] = sum;
                }

                // Inner passes grow as the free range narrows. For example n = 100, val = 50, imax
                // = 60 gives floor(0.5*101*51/121) = 21; the floor is at least 1.
                int kmax = Math.Max((int)Math.Floor((1.0 / 2.0) * (n + 1.0) * (n - val + 1.0) / ((imax - val + 1.0) * (imax - val + 1.0))), 1);
                for (int m = 0; m < kmax; m++)
                {
                    for (int j = val; j < imax; j++)
                    {
                        int Ij = sorting.SortedIndices[j];
                        double sum = sumfactor[j];
                        for (int k = val; k < imax; k++)
                        {
                            int Ik = sorting.SortedIndices[k];
                            sum += (kernel[Ij, Ik] + 1) * yi.Xn[Ik] * alpha[Ik];
                        }

                        alpha[Ij] = alpha[Ij] - (omega / (kernel[Ij, Ij] + 1)) * (yi.Xn[Ij] * sum - 1.0f);
                        alpha[Ij] = Math.Max(0.0, Math.Min(lambda, alpha[Ij]));
                    }
                }


                for (int j = 0; j < n; j++)
                {
                    // delta[i] is the sum of squared changes in alpha over iteration i and can be
                    // used to check convergence.
                    delta[i] += (alpha[j] - alphap[j]) * (alpha[j] - alphap[j]);
                }
            }

            return delta;
        }

        /// <summary>Optimizes the coefficients using relaxation</summary>
        /// <param name="iterations">The number of iterations to do, typically a few hundred</param>
        /// <param name="lambda">Fixed parameter lambda and is used to constrain alpha.</param>
        /// <param name="omega">A relaxation parameter controling the convergence rate.</param>
        /// <returns>Delta The change between a coefficients for the last iteration versus the curent one.</returns>
        public double[] Relax0(int iterations, double lambda, double omega)
        {
            lambda0 = lambda;
            var delta = new double[iterations];
            int n = data.Count;
            // This is the plain version: every coefficient is updated in index order, with no
            // sorting or shuffling.
            alpha = new double[n];  // ais the a coefficients of the model. 
            var alphap = new double[n];
            for (int i = 0; i < iterations; i++)
            {
                for (int j = 0; j < alpha.Length; j++)
                {
                    alphap[j] = alpha[j];
                }

                for (int j = 0; j < n; j++)
                {
                    int Ij = j;
                    double sum = 0.0;
                    for (int k = 0; k < n; k++)
                    {
                        int Ik = k;
                        sum += (kernel[Ij, Ik] + 1) * yi.Xn[Ik] * alpha[Ik];
                    }

                    // Because alpha[Ij] changes in place, later j in the same sweep already use
                    // the new value.
                    alpha[Ij] = alpha[Ij] - omega / (kernel[Ij, Ij] + 1) * (yi.Xn[Ij] * sum - 1.0f);
                    alpha[Ij] = Math.Max(0.0, Math.Min(lambda, alpha[Ij]));
                }

                for (int j = 0; j < n; j++)
                {
                    delta[i] += (alpha[j] - alphap[j]) * (alpha[j] - alphap[j]);
                }
            }

            return delta;
        }

        /// <summary>Uses the current model to generate predictions of the CDF</summary>
        /// <param name="dataIndex">The measurement to generate the prediction of the cumulative distribution
        /// function at</param>
        /// <returns>The class prediction (strehl provided as binary 0 or 1) to compute CDF from these results
        /// loop over the measurements</returns>
        public double Predict(int dataIndex)
        {
            double result = 0.0;
            int N = data.Count;
            for (int j = 0; j < N; j++)
            {
                // dataIndex must be a training sample; the score is read from the stored kernel
                // column, so new points cannot be scored here.
                result += alpha[j] * yi.Xn[j] * (kernel[j, dataIndex] + 1);
            }

            return result;
        }
    }
}
