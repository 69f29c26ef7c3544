using System;

namespace Theta
{
	// Summary:
	//     Defines the different kernels that the support vector machine uses to compute
	//     its output.
	/// <summary>
	/// SVMKernelType class.<br/>
	/// Enum for SVM kernel types that the support vector machine learning algorithm uses.
	/// </summary>
	public enum SVMKernelType : int
	{
		// Summary:
		//     Represents a linear support vector kernel used to classify problems in which
		//     samples in the sample space can be separated using a straight line.
		Linear = 0,
		//
		// Summary:
		//     An gaussian basis support vector kernel used to classify problems in which
		//     samples cannot be separated using a straight line.
		GaussianRadialBasis = 2,
		//
		// Summary:
		//     A polynomial support vector kernel used to classify problems in which samples
		//     cannot be separated using a straight line.
		Polynomial = 1,
	}
}
