using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// Provides a class for decomposing a list of 
	/// Jacksonian dioptric vectors consisting of 
	/// prescriptions in the same format into a 
	/// single vector, or a difference of two 
	/// vectors. Number of prescriptions added together 
	/// is untestricted. If it is required to take 
	/// the scalar multiple of these vectors, then 
	/// this number should be constrained to multiples 
	/// of one or two until testing is done on precision 
	/// and accuracy. Add and Subtract pretty handy.
	/// </summary>
	public class clsAstigmaticDecomposition
	{
		#region private fields
		private List<clsPrescription> rxs;
		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="clsAstigmaticDecomposition"/> class.
		/// </summary>
		/// <param name="prescriptions">List clsPrescription entities.</param>
		public clsAstigmaticDecomposition(List<clsPrescription> prescriptions)
		{
			// Stores the caller's list itself, so later changes to that list show up in Add and
			// Subtract.
			rxs = prescriptions;
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets or sets the prescriptions list.
		/// </summary>
		/// <value>The prescriptions.</value>
		public List<clsPrescription> Rxs
		{
			get { return rxs; }
			set { rxs = value; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Decomposes a list of clsPrescription objects instances
		/// by adding all the Jacksonian dioptric vectors in the 
		/// Rxs object together into a single Jacksonian dioptric 
		/// vector. This Rxs object is initialized at instantiation.
		/// This provides a mechanism for producing a single 
		/// clsPrescription object from a list of clsPrescription 
		/// objects in mathematical vector form. 
		/// </summary>
		/// <returns>Jacksonian dioptric vector clsPrescription instance.</returns>
		public clsPrescription Add()
		{
			double J0 = 0.0, J45 = 0.0, SEP = 0.0;
			// An empty list sums to zero in all three components.
			for (int i=0, nRxs = rxs.Count; i < nRxs; i++)
			{
				J0 += rxs[i].J0;
				J45 += rxs[i].J45;
				SEP += rxs[i].SEP;
			}
			return clsPrescription.CrossedCyl2SCA(J0, J45, SEP);
		}

		/// <summary>
		/// Decomposes a list of clsPrescription objects instances
		/// by subtracting all the following Jacksonian dioptric vectors in the 
		/// Rxs object together from the first Jacksonian dioptric 
		/// vector to produce a single Jacksonian dioptric vector.
		/// This Rxs object is initialized at instantiation. Negative
		/// cylinders with positive cylinder axes are thus allowed in
		/// this result. Negative cylinders using this mathematical 
		/// algorithm require a 90 degree adjustment after this 
		/// qualitative adjustment for decomposition. This provides 
		/// a mechanism for producing a single clsPrescription 
		/// object from a list of clsPrescription objects in 
		/// mathematical vector form.
		/// </summary>
		/// <returns>Jacksonian dioptric vector clsPrescription instance.</returns>
		public clsPrescription Subtract()
		{
			// Takes the first prescription as the minuend; an empty list throws on rxs[0].
			double J0 = rxs[0].J0, J45 = rxs[0].J45, SEP = rxs[0].SEP;
			for (int i = 1, nRxs = rxs.Count; i < nRxs; i++)
			{
				J0 -= rxs[i].J0;
				J45 -= rxs[i].J45;
				SEP -= rxs[i].SEP;
			}
			return clsPrescription.CrossedCyl2SCA(J0, J45, SEP);
		}
		#endregion
	}
}
