namespace Theta
{
	/// <summary>
	/// pupilPhaseUnits class<br/>
	/// </summary>
	public enum pupilPhaseUnits : int 
	{
		/// <summary>
		/// microns is 0 and so the default unit; radians is 3.
		/// </summary>
		microns, mm, waves, radians
	}

}
