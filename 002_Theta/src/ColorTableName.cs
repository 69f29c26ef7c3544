using System;

namespace Theta
{
	/// <summary>
	/// ColorTableName class.<br/>
	/// Enum for the colour tables of topography maps and plots.
	/// </summary>
	public enum ColorTableName : int
	{
		/// <summary>
		/// Values run 0..N-1 without gaps or aliases: wpfColorBar selects the combo box entry
		/// (int)name from Enum.GetNames. Rainbow is 0 and the default; it and every other name
		/// without a case in clsColorTable get the rainbow table. Jet/jet and Rainbow/rainbow
		/// are both used, spelled so.
		/// </summary>
		Rainbow, rainbow, Fluorescein, Humphrey, TMSAbsolute, TMSNormalized, Medmont,
		Oculus, OculusCurvat, OculusElevation, OculusKlyce, OculusTMS, OrbscanElevation,
		OrbscanPower, Gray256, InverseGray256, GrayRedStaturation, KeratronShort, Keratron,
		Thermal, BYRrainbow, Grand, Grayscale, Jet, jet, ScaledDiffWithGY, iPalette
	}
}
