// Stands in for DotNetMatrix.EigenvalueDecomposition (JAMA), handed on to MathNet.Numerics 5.0.0,
// whose managed decomposition follows the same algorithms: a symmetric matrix (exactly equal to its
// transpose) goes through tred2/tql2, giving ascending eigenvalues and orthogonal V; any other
// through orthes/hqr2, in the order that gives (unsorted).
using System;
using MathNet.Numerics.LinearAlgebra;

namespace DotNetMatrix
{
    [Serializable]
    public class EigenvalueDecomposition
    {
        private readonly Matrix<double> v;
        private readonly double[] d;

        internal EigenvalueDecomposition(GeneralMatrix Arg)
        {
            Matrix<double> a = Arg.A;
            bool symmetric = a.RowCount == a.ColumnCount;
            for (int j = 0; symmetric && j < a.RowCount; j++)
            {
                for (int i = 0; symmetric && i < a.ColumnCount; i++)
                    symmetric = a[i, j] == a[j, i];
            }
            MathNet.Numerics.LinearAlgebra.Factorization.Evd<double> evd =
                a.Evd(symmetric ? Symmetricity.Symmetric : Symmetricity.Asymmetric);
            v = evd.EigenVectors;
            d = new double[evd.EigenValues.Count];
            for (int i = 0; i < d.Length; i++) d[i] = evd.EigenValues[i].Real;
        }

        /// <summary>Eigenvectors as columns.</summary>
        public GeneralMatrix GetV() { return new GeneralMatrix(v.Clone()); }

        /// <summary>Real parts of the eigenvalues.</summary>
        public double[] RealEigenvalues { get { return (double[])d.Clone(); } }
    }
}
