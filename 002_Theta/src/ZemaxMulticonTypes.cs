/*
 * Lists multi-configuration operand codes as four-letter names with explicit integer values.
 */
namespace Theta
{
	/// <summary>
	/// ZemaxMulticonTypes class<br/>
	/// Defined here: https://neurophysics.ucsd.edu/Manuals/Zemax/ZemaxManual.pdf
	/// </summary>
	public enum ZemaxMulticonTypes : int
	{
		/// <summary>
		/// Values run consecutively from AFOC 0 to WAVE 68, so each value equals the member's
		/// position; being explicit, they stay fixed if members are reordered.
		/// </summary>
		AFOC = 0, APDF = 1, APDT = 2, APDX = 3, APDY = 4, APER = 5, APMN = 6, APMX = 7, APTP = 8, CONN = 9, COTN = 10, CROR = 11, CRSR = 12, CRVT = 13, CSP1 = 14, CSP2 = 15, CWGT = 16, EDVA = 17, FLTP = 18, FLWT = 19, FVAN = 20, FVCX = 21, FVCY = 22, FVDX = 23, FVDY = 24, GCRS = 25, GLSS = 26, GPJX = 27, GPJY = 28, GPIU = 29, GPPX = 30, GPPY = 31, HOLD = 32, IGNR = 33, LTTL = 34, MABB =	35, MCOM = 36, MDPG = 37, MIND = 38, MOFF = 39, NCOM = 40, NCOT = 41, NGLS = 42, NPAR = 43, NPOS = 44, NPRO = 45, PRAM = 46, PRES = 47, PRWV = 48, PSHX =	49, PSHY = 50, PSHZ = 51, PSP1 = 52, PSP2 = 53, PSP3 = 54, PUCN = 55, RAAM = 56, SATP = 57, SDIA = 58, STPS = 59, TCEX = 60, TELE = 61, TEMP = 62, THIC = 63, TSP1 = 64, TSP2 = 65, TSP3 = 66, UDAF = 67, WAVE = 68

	}


}
