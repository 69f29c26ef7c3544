// Stands in for MatrixLibrary.Matrix of the "Matrix Library" (A. Abidi), which no registry serves.
// Only the members clsLogisticRegression and clsWeightedLogisticRegression call are here; the
// products and the inverse are handed on to MathNet.Numerics 5.0.0. VectorMagnitude is the
// Euclidean norm of a column vector of any length (the original accepted only 3x1).
using System;
using MathNet.Numerics.LinearAlgebra;

namespace MatrixLibrary
{
    public class Matrix
    {
        private readonly Matrix<double> a;

        /// <summary>A noRows-by-noCols matrix of zeros.</summary>
        public Matrix(int noRows, int noCols)
        {
            a = Matrix<double>.Build.Dense(noRows, noCols);
        }

        private Matrix(Matrix<double> m)
        {
            a = m;
        }

        public double this[int row, int col]
        {
            get { return a[row, col]; }
            set { a[row, col] = value; }
        }

        public int NoRows { get { return a.RowCount; } }

        public int NoCols { get { return a.ColumnCount; } }

        public static Matrix Transpose(Matrix m) { return new Matrix(m.a.Transpose()); }

        /// <summary>Inverse of a square matrix; throws if it is not square or is singular.</summary>
        public static Matrix Inverse(Matrix m)
        {
            if (m.NoRows != m.NoCols)
                throw new ArgumentException("Inverse needs a square matrix.");
            MathNet.Numerics.LinearAlgebra.Factorization.LU<double> lu = m.a.LU();
            for (int i = 0; i < m.NoRows; i++)
            {
                if (lu.U[i, i] == 0.0) throw new InvalidOperationException("Matrix is singular.");
            }
            return new Matrix(lu.Inverse());
        }

        /// <summary>Euclidean norm of a column vector.</summary>
        public static double VectorMagnitude(Matrix v)
        {
            if (v.NoCols != 1)
                throw new ArgumentException("VectorMagnitude needs a column vector.");
            return v.a.Column(0).L2Norm();
        }

        public static Matrix operator *(Matrix m1, Matrix m2)
        {
            if (m1.NoCols != m2.NoRows)
                throw new ArgumentException("Matrix dimensions do not agree.");
            return new Matrix(m1.a * m2.a);
        }
    }
}
