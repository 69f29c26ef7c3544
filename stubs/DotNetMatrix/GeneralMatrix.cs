// Stands in for DotNetMatrix.GeneralMatrix of the DotNetMatrix library (a C# port of JAMA),
// which no registry serves. Only the members Theta, ThetaWPF and CallaNia call are here; the
// numerical work is handed on to MathNet.Numerics 5.0.0, keeping JAMA's semantics: Solve gives
// LU for a square and least squares (QR) for a tall matrix and throws on a singular or
// rank-deficient one; Transpose and GetMatrix return new matrices; GetMatrix bounds are inclusive.
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNetMatrix
{
    [Serializable]
    public class GeneralMatrix
    {
        internal readonly Matrix<double> A;

        /// <summary>An m-by-n matrix of zeros.</summary>
        public GeneralMatrix(int m, int n)
        {
            A = Matrix<double>.Build.Dense(m, n);
        }

        internal GeneralMatrix(Matrix<double> a)
        {
            A = a;
        }

        public int RowDimension { get { return A.RowCount; } }

        public int ColumnDimension { get { return A.ColumnCount; } }

        public double GetElement(int i, int j) { return A[i, j]; }

        public void SetElement(int i, int j, double s) { A[i, j] = s; }

        /// <summary>Row-major copy of the elements.</summary>
        public double[] RowPackedCopy { get { return A.ToRowMajorArray(); } }

        /// <summary>Submatrix of rows i0..i1 and columns j0..j1, both bounds inclusive.</summary>
        public GeneralMatrix GetMatrix(int i0, int i1, int j0, int j1)
        {
            return new GeneralMatrix(A.SubMatrix(i0, i1 - i0 + 1, j0, j1 - j0 + 1));
        }

        public GeneralMatrix Transpose() { return new GeneralMatrix(A.Transpose()); }

        public GeneralMatrix Multiply(GeneralMatrix B)
        {
            if (B.A.RowCount != A.ColumnCount)
                throw new ArgumentException("GeneralMatrix inner dimensions must agree.");
            return new GeneralMatrix(A * B.A);
        }

        public static GeneralMatrix operator *(GeneralMatrix m1, GeneralMatrix m2) { return m1.Multiply(m2); }

        /// <summary>Solution of A*X = B: LU for a square A, least squares by QR otherwise.</summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            if (B.A.RowCount != A.RowCount)
                throw new ArgumentException("Matrix row dimensions must agree.");
            if (A.RowCount == A.ColumnCount)
            {
                LU<double> lu = A.LU();
                CheckDiagonal(lu.U, "Matrix is singular.");
                return new GeneralMatrix(lu.Solve(B.A));
            }
            if (A.RowCount < A.ColumnCount)
                throw new ArgumentException("Least squares needs at least as many rows as columns.");
            QR<double> qr = A.QR(QRMethod.Thin);
            CheckDiagonal(qr.R, "Matrix is rank deficient.");
            return new GeneralMatrix(qr.Solve(B.A));
        }

        /// <summary>Inverse (or least-squares pseudo-inverse of a tall matrix); throws if singular.</summary>
        public GeneralMatrix Inverse()
        {
            return Solve(new GeneralMatrix(Matrix<double>.Build.DenseIdentity(A.RowCount)));
        }

        public SingularValueDecomposition SVD() { return new SingularValueDecomposition(this); }

        public EigenvalueDecomposition Eigen() { return new EigenvalueDecomposition(this); }

        /// <summary>Number of singular values above max(m,n)*smax*eps (JAMA's rule).</summary>
        public int Rank()
        {
            MathNet.Numerics.LinearAlgebra.Vector<double> s = A.Svd(false).S;
            double tol = Math.Max(A.RowCount, A.ColumnCount) * (s.Count > 0 ? s[0] : 0.0) * Math.Pow(2.0, -52.0);
            int r = 0;
            for (int i = 0; i < s.Count; i++)
            {
                if (s[i] > tol) r++;
            }
            return r;
        }

        private static void CheckDiagonal(Matrix<double> triangle, string message)
        {
            int n = Math.Min(triangle.RowCount, triangle.ColumnCount);
            for (int j = 0; j < n; j++)
            {
                if (triangle[j, j] == 0.0) throw new SystemException(message);
            }
        }
    }
}
