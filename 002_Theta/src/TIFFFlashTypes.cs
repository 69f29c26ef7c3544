namespace Theta
{
	/// <summary>
	/// TIFFFlashTypes class<br/>
	/// </summary>
	public enum TIFFFlashTypes : int 
	{
		/// <summary>
		/// Each value is a bit field, so the listed names cover only the defined combinations; bit
		/// 0 set means the flash fired.
		/// </summary>
		FlashDidNotFire = 0x00, // flash did not fire
		FlashFired = 0x01, // flash fired
		/// <summary>
		/// 0x05 and 0x07 set return-light bits over fired; 0x05 is 0b101 and 0x07 is 0b111.
		/// </summary>
		StrobeReturnLightNotDetected = 0x05, // strobe return light not detected
		StrobeReturnLightDetected = 0x07, // strobe return light detected
		/// <summary>
		/// Adding 0x08 to a fired code marks compulsory mode, e.g. 0x01 + 0x08 = 0x09, and 0x0D
		/// adds 0x04 for no return light.
		/// </summary>
		FlashFiredCompulsoryFlashMode = 0x09, // flash fired, compulsory flash mode
		FlashFiredCompulsoryFlashModeReturnLightNotDetected = 0x0D, // flash fired, compulsory flash mode, return light not detected
		FlashFiredCompulsoryFlashModeReturnLightDetected = 0x0F, // flash fired, compulsory flash mode, return light detected
		/// <summary>
		/// 0x10 and 0x18 mark the flash mode without bit 0, so they are not-fired codes; 0x18 +
		/// 0x01 gives 0x19.
		/// </summary>
		FlashDidNotFireCompulsoryFlashMode = 0x10, // flash did not fire, compulsory flash mode
		FlashDidNotFireAutoMode = 0x18, // flash did not fire, auto mode
		FlashFiredAutoMode = 0x19, // flash fired, auto mode
		FlashFiredAutoModeReturnLightNotDetected = 0x1D, // flash fired, auto mode, return light not detected
		FlashFiredAutoModeReturnLightDetected = 0x1F, // flash fired, auto mode, return light detected
		/// <summary>
		/// 0x20 sets its own bit alone, so no fired or mode bits accompany it.
		/// </summary>
		NoFlashFunction = 0x20, // no flash function
		/// <summary>
		/// 0x40 marks red-eye reduction, so 0x41 is 0x40 + 0x01 and 0x59 is 0x40 + 0x19.
		/// </summary>
		FlashFiredRedEyeReductionMode = 0x41, // flash fired, red-eye reduction mode
		FlashFiredRedEyeReductionModeReturnLightNotDetected = 0x45, // flash fired, red-eye reduction mode, return light not detected
		FlashFiredRedEyeReductionModeReturnLightDetected = 0x47, // flash fired, red-eye reduction mode, return light detected
		FlashFiredCompulsoryFlashModeRedEyeReductionMode = 0x49, // flash fired, compulsory flash mode, red-eye reduction mode
		FlashFiredCompulsoryFlashModeRedEyeReductionModeReturnLightNotDetected = 0x4D, // flash fired, compulsory flash mode, red-eye reduction mode, return light not detected
		FlashFiredCompulsoryFlashModeRedEyeReductionModeReturnLightDetected = 0x4F, // flash fired, compulsory flash mode, red-eye reduction mode, return light detected
		FlashFiredAutoModeRedEyeReductionMode = 0x59, // flash fired, auto mode, red-eye reduction mode
		FlashFiredAutoModeReturnLightNotDetectedRedEyeReductionMode = 0x5D, // flash fired, auto mode, return light not detected, red-eye recution mode
		FlashFiredAutoModeReturnLightDetectedRedEyeReductionMode = 0x5F, // flash fired, auto mode, return light detected, red-eye reduction mode
	}
}
