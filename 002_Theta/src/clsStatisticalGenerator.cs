using System;
using System.Collections.Generic;
using System.IO;

namespace Theta
{
	/// <summary>
	/// Draws random wavefronts (Zernike coefficients in OSA order from j = 3, microns) from the
	/// population statistics of a statisticalSurfaceType: each coefficient is normal with the
	/// population's mean and standard deviation.
	/// </summary>
	public class clsStatisticalGenerator
	{
		// Coefficients j = 3..27 (through 6th order) when no statistics file is found.
		private const int defaultCount = 25;
		private double[] mean;
		private double[] sd;

		/// <summary>
		/// The statistics are read, like ColorData.xml, from the working folder: a file named
		/// after the type (for example myopiaWF_2009.csv) with one "mean,sd" line per coefficient
		/// from j = 3 on; lines that do not parse (a header) are skipped. The repository holds no
		/// such data; without the file every mean and deviation is 0, so the coefficients are 0.
		/// </summary>
		public clsStatisticalGenerator(statisticalSurfaceType type)
		{
			List<double> m = new List<double>();
			List<double> s = new List<double>();
			string file = Enum.GetName(typeof(statisticalSurfaceType), type) + ".csv";
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					string[] words = line.Split(',');
					double mu, sigma;
					if (words.Length >= 2 && double.TryParse(words[0], out mu) && double.TryParse(words[1], out sigma))
					{
						m.Add(mu);
						s.Add(sigma);
					}
				}
			}
			else
			{
				m.AddRange(new double[defaultCount]);
				s.AddRange(new double[defaultCount]);
			}
			mean = m.ToArray();
			sd = s.ToArray();
		}

		/// <summary>
		/// count coefficient sets; the same seed gives the same sets.
		/// </summary>
		public List<double[]> CreateCoefficients(int count, int seed)
		{
			int n = mean.Length;
			double[] x = clsRandomDeviates.Normal(count * n, seed);
			List<double[]> coefs = new List<double[]>();
			for (int k = 0; k < count; k++)
			{
				double[] c = new double[n];
				for (int i = 0; i < n; i++)
					c[i] = mean[i] + sd[i] * x[k * n + i];
				coefs.Add(c);
			}
			return coefs;
		}
	}
}
