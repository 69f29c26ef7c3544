namespace ThetaWPF
{
	using System;
	using System.Collections;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Shapes;

	public class clsAxis
	{

	#region "Variables"
		private double min; // min = axis lower limit
		private double max; // max = axis upper limit
		private double tickNum; // number of tick marks    
		private double tickScale;
		private double majorGridSpacing;
		private Line axisLine; // axis for plot
		private Line[] ticks; // tick mark for plot
		private AxisType type; // specifies if axis is x axis or y axis
		private string axisLabel;
		private double getsCrossedAt;
		private bool isReversed;
	#endregion


	
		#region Basic Get/Set Methods
		public bool IsReversed
		{
			get
			{
				return isReversed;
			}
			set
			{
				isReversed = value;
			}
		}
		public double Min
		{
			get
			{
				return min;
			}
			set
			{
				min = value;
				SetMajorGridSpacing();
			}
		}
		public double Max
		{
			get
			{
				return max;
			}
			set
			{
				max = value;
				SetMajorGridSpacing();
			}
		}
		public double TickNum
		{
			get
			{
				return tickNum;
			}
			set
			{
				tickNum = value;
				SetMajorGridSpacing();
				UpdateTicks();
			}
		}
		public double TickScale
		{
			get
			{
				return tickScale;
			}
			set
			{
				tickScale = value;
			}
		}
		public double MajorGridSpacing
		{
			get
			{
				return majorGridSpacing;
			}
			set
			{
				majorGridSpacing = value;
				tickNum = (max - min) / majorGridSpacing + 1;
			}
		}
		public string AxisLabel
		{
			get
			{
				return axisLabel;
			}
			set
			{
				axisLabel = value;
			}
		}
		public Line AxisLine
		{
			get
			{
				return axisLine;
			}
			set
			{
				axisLine = value;
			}
		}
		public AxisType Type
		{
			get
			{
				return type;
			}
		}
		public Line[] Ticks
		{
			get
			{
				return ticks;
			}
			set
			{
				ticks = value;
			}
		}
		public double GetsCrossedAt
		{
			get
			{
				return getsCrossedAt;
			}
			set
			{
				getsCrossedAt = value;
			}
		}
		#endregion


		#region Constructors
		public clsAxis(double axisMin, double axisMax, AxisType axistype)
		{
			axisLine = new Line();
			axisLine.Stroke = new SolidColorBrush(Colors.Black);
			axisLabel = "Axis Label";

			tickNum = 7;
			tickScale = 1;
			min = axisMin;
			max = axisMax;
			type = axistype;

			axisLine.X1 = min;

			// Spacing must be set from min, max and tickNum before ticks are built.
			SetMajorGridSpacing();
			UpdateTicks();

			// The midpoint of the axis. For 10 to 70 this gives 40.
			getsCrossedAt = 0.5 * (max + min);
		}

		#endregion


		#region private methods
		
		/// <summary>
		/// This function takes the maximum and minimum points from a discrete time
		/// trace and computes an intelligent range to show all of the data
		/// </summary>
		private void SetDefaultRange(ArrayList data)
		{
			double globalMin = GlobalMin(data);
			double globalMax = GlobalMax(data);

			// First, whack the range into a nice scientific-notation type range
			// so what we start with is a number between 1 and 10 times some power
			// of 10
			double scale = 1;
			// Log10 of zero is negative infinity, so a zero minimum keeps scale at 1.
			if (globalMin != 0)
			{
				scale = (System.Math.Floor(System.Math.Log10(System.Math.Abs(globalMin))));
			}

			// Rounds the mantissa down to a multiple of 0.2. For a minimum of 0.037, scale is -2,
			// 5 * 0.037 / 0.01 = 18.5, floored to 18, divided by 5 gives 3.6, so min becomes
			// 0.036.
			double normalized_min = System.Math.Floor(5 * globalMin / System.Math.Pow(10, scale)) / 5;

			min = normalized_min * System.Math.Pow(10, scale);

			if (globalMax == 0)
			{
				max = 0;
			}
			else
			{
				scale = System.Math.Floor(System.Math.Log10(System.Math.Abs(globalMax)));

				// Rounds the mantissa up to a multiple of 0.2. For a maximum of 237, scale is 2, 5
				// * 2.37 = 11.85, ceiled to 12, divided by 5 gives 2.4, so max becomes 240.
				double normalized_max = System.Math.Ceiling((5 * globalMax / System.Math.Pow(10, scale))) / 5;
				max = normalized_max * System.Math.Pow(10, scale);

			}
	   
		}
		private void SetMajorGridSpacing()
		{
			// Spacing is the range divided by the gaps between ticks. For 0 to 60 with 7 ticks the
			// spacing is 10.
			majorGridSpacing = (max - min) / (tickNum - 1);
		}
		private double GlobalMin(ArrayList arrayList)
		{

			if (arrayList != null)
			{
				// get a local minimum which is easily calculated
				double[] sample = (double[])arrayList[0];
				// Seeded from the first value of the first series, so the list and that series
				// must not be empty.
				double localMin = sample[0];

				for (int i = 0; i < arrayList.Count; i++)
				{
					sample = (double[])arrayList[i];
					for (int j = 0; j < sample.Length; j++)
					{
						if (sample[j] < localMin)
						{
							localMin = sample[j];
						}
					}
				}
				return localMin;
			}
			else
			{
				// Null data yields 0 as the minimum.
				return 0;
			}
		}
		private double GlobalMax(ArrayList arrayList)
		{
			if (arrayList != null)
			{
				// get a local maximum which is easily calculated
				double[] sample = (double[])arrayList[0];
				// Seeded from the first value of the first series, so the list and that series
				// must not be empty.
				double localMax = sample[0];

				for (int i = 0; i < arrayList.Count; i++)
				{
					sample = (double[])arrayList[i];
					for (int j = 0; j < sample.Length; j++)
					{
						if (sample[j] > localMax)
						{
							localMax = sample[j];
						}
					}

				}
				return localMax;
			}
			else
			{
				// Null data yields 0 as the maximum.
				return 0;
			}
		}
		private void UpdateTicks()
		{
			if (ticks == null)
			{
				// The tick count is truncated to a whole number of lines.
				ticks = new Line[(int)tickNum];
				for (int i = 0; i < ticks.Length; i++)
				{
					ticks[i] = new Line();
					ticks[i].Stroke = axisLine.Stroke;
				}
			}
			else
			{
				// Keeps the brush of the existing ticks so the colour survives when the array is
				// rebuilt for a new count.
				System.Windows.Media.Brush tickcolor = ticks[0].Stroke;

				ticks = new Line[(int)tickNum];
				for (int i = 0; i < ticks.Length; i++)
				{
					ticks[i] = new Line();
					ticks[i].Stroke = tickcolor;
				}
			}
		}
		#endregion

	}// class
}// namespace
