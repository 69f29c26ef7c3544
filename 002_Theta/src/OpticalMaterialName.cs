using System;

namespace Theta
{
	/// <summary>
	/// OpticalMaterialName class.<br/>
	/// Enum for the optical materials in the materials file.
	/// </summary>
	public enum OpticalMaterialName : int
	{
		/// <summary>
		/// Values run 0..N-1 without gaps (clsOpticalMaterial casts each index to a name), and
		/// each name is the element name searched for in the materials file (BK7 is searched
		/// as N_BK7), so the spelling must not change.
		/// </summary>
		Air, Vacuum, IndexModel, IndexAbbeModel, Gradient_n, Gradient_n2, BK7, CR39,
		CorneaHuman_Atchison, AqueousHuman_Atchison, LensHuman_AZEye, LensHuman_AZEye15,
		VitreousHuman_Atchison, CorneaHuman_Navarro1989, AqueousHuman_Navarro1989,
		LensHuman_Navarro1989, VitreousHuman_Navarro1989
	}
}
