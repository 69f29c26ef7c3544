using System;

namespace Theta
{
	/// <summary>
	/// ColorAppearanceModelMatrix class.<br/>
	/// Enum for the cone response (chromatic adaptation) matrices.
	/// </summary>
	public enum ColorAppearanceModelMatrix : int
	{
		BradfordTransformation, BradfordTransformationSpectrallySharpened,
		HuntPointerEstevezTransformationD65, HuntPointerEstevezTransformationEqualEnergy, MCAT02
	}
}
