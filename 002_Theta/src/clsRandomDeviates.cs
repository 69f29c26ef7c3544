namespace Theta
{
    /// <summary>
    /// Random deviates.
    /// </summary>
    public class clsRandomDeviates
    {

        //*-------------------------------------------------------------
        /// <summary>
        /// Class constructor.
        /// </summary>
        //--------------------------------------------------------------
        public clsRandomDeviates()
        {

        }

        //*-------------------------------------------------------------
        /// <summary>
        /// Generate standard normal deviates (mean 0, standard deviation 1).
        /// </summary>
        //--------------------------------------------------------------
        public static double[] Normal(int number, int seed)
        {
            return Normal(number, seed, 0.0, 1.0);
        }

        //*-------------------------------------------------------------
        /// <summary>
        /// Generate normal deviates with mean mu and standard deviation sigma.
        /// </summary>
        //--------------------------------------------------------------
        public static double[] Normal(int number, int seed, double mu, double sigma)
        {
            double[] Y = new double[number];
            // The same seed always gives the same sequence of values.
            System.Random w = new System.Random(seed);

            double x1 = 0;
            double x2 = 0;
            double y1 = 0;
            int loopNumber = 0;
            while (loopNumber < number)
            {
                // Polar method: the pair is drawn again until it falls strictly inside the unit
                // circle and is not the origin, so Log(y1) is finite and negative.
                do
                {
                    x1 = 2.0 * w.NextDouble() - 1.0;
                    x2 = 2.0 * w.NextDouble() - 1.0;
                    y1 = x1 * x1 + x2 * x2;
                } while (y1 >= 1.0 || y1 == 0.0);

                double y2 = System.Math.Sqrt(-2.0 * System.Math.Log(y1) / y1);
                Y[loopNumber] = mu + sigma * x1 * y2;
                // Each accepted pair gives two deviates. With an odd count the second one is
                // dropped.
                if (loopNumber + 1 < number)
                {
                    Y[loopNumber + 1] = mu + sigma * x2 * y2;
                }

                loopNumber += 2;
            }
            return Y;
        }

        //*-------------------------------------------------------------
        /// <summary>
        /// Generate cosine distributed angles between -pi/2 and pi/2.
        /// </summary>
        //--------------------------------------------------------------
        public static double[] Cos(int number, int seed)
        {
            double[] Y = new double[number];

            System.Random w = new System.Random(seed);

            for (int i = 0; i < number; i++)
            {
                double x1 = w.NextDouble();
                // The sine of the angle is uniform on [-1, 1), so the angle density is
                // proportional to cos over [-pi/2, pi/2).
                Y[i] = System.Math.Asin(2.0 * x1 - 1.0);
            }
            return Y;
        } // end Cos

        //*-------------------------------------------------------------
        /// <summary>
        /// Generate cosine distributed angles between 0 and pi/2.
        /// </summary>
        //--------------------------------------------------------------
        public static double[] Cos90(int number, int seed)
        {
            double[] Y = new double[number];

            System.Random w = new System.Random(seed);

            for (int i = 0; i < number; i++)
            {
                double x1 = w.NextDouble();
                // The sine is uniform on [0, 1), so the angles follow a cosine density over [0,
                // pi/2).
                Y[i] = System.Math.Asin(x1);
            }
            return Y;
        } // end Cos90

        //*-------------------------------------------------------------
        /// <summary>
        /// Generate a uniform pseudo-random distribution of unsigned numbers between zero and 1.
        /// </summary>
        //--------------------------------------------------------------
        public static double[] Uniform(int number, int seed)
        {
            double[] Y = new double[number];

            System.Random w = new System.Random(seed);

            for (int i = 0; i < number; i++)
            {
                Y[i] = w.NextDouble();
            }
            return Y;
        } // end Uniform

        //*-------------------------------------------------------------
        /// <summary>
        /// Get a new seed from the hash code of a new GUID.
        /// </summary>
        //--------------------------------------------------------------
        public static int GetNewSeed()
        {
            // The seed can be negative.
            return System.Guid.NewGuid().GetHashCode();
        }

    }
}
