// Stands in for DotNetMatrix.SingularValueDecomposition (JAMA's economy SVD), handed on to
// MathNet.Numerics 5.0.0. For an m-by-n A: U is m-by-n, S n-by-n diagonal with the singular values
// descending, V n-by-n, A = U*S*V'. (For m < n the extra columns of U and values of S are zero.)
// S hands out a fresh copy on every read, which callers may change.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace DotNetMatrix
{
    [Serializable]
    public class SingularValueDecomposition
    {
        private readonly Matrix<double> u;
        private readonly Matrix<double> v;
        private readonly double[] s;

        public SingularValueDecomposition(GeneralMatrix Arg)
        {
            int m = Arg.RowDimension;
            int n = Arg.ColumnDimension;
            MathNet.Numerics.LinearAlgebra.Factorization.Svd<double> svd = Arg.A.Svd(true);
            int k = Math.Min(m, n);
            u = Matrix<double>.Build.Dense(m, n);
            u.SetSubMatrix(0, 0, svd.U.SubMatrix(0, m, 0, k));
            v = svd.VT.Transpose();
            s = new double[n];
            for (int i = 0; i < k; i++) s[i] = svd.S[i];
        }

        public GeneralMatrix GetU() { return new GeneralMatrix(u.Clone()); }

        public GeneralMatrix GetV() { return new GeneralMatrix(v.Clone()); }

        public GeneralMatrix S
        {
            get { return new GeneralMatrix(Matrix<double>.Build.DenseOfDiagonalArray(s)); }
        }
    }
}
