/*
 * Builds a symmetric matrix of pairwise correlations between the rows of a data array, where each
 * row is one variable and each column one observation.
 */
namespace Theta
{
    public class clsCorrelationMatrix
    {
        double[,] correlationMatrix;

        public clsCorrelationMatrix(double[,] dataArray)
        {
            int n = dataArray.GetLength(0);
            int m = dataArray.GetLength(1);

            // Create correlation matrix
            correlationMatrix = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                correlationMatrix[i, i] = 1;
            }
            // Only pairs with j < i are computed and then mirrored, so n rows need n(n − 1)/2
            // correlations; 3 rows need 3. The two buffers are refilled for each pair.
            for (int i = 1; i < n; i++)
            {
                double[] array1 = new double[m];
                double[] array2 = new double[m];
                for (int j = 0; j < i; j++)
                {
                    for (int k = 0; k < m; k++)
                    {
                        array1[k] = dataArray[j, k];
                        array2[k] = dataArray[i, k];
                    }
                    correlationMatrix[j, i] = clsStatistics.Correlation(array1, array2);
                    correlationMatrix[i, j] = correlationMatrix[j, i];
                }
            }
        }

        public double[,] CorrelationMatrix
        {
            get { return correlationMatrix; }
            set { correlationMatrix = value; }
        }
    }
}
