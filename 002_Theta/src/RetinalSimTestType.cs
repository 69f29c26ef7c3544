namespace Theta
{
	/// <summary>
	/// RetinalSimTestType class
	/// </summary>
	public enum RetinalSimTestType : int
	{
		/// <summary>
		/// Test1 is 0 and Test2 is 1, by order.
		/// </summary>
		Test1, Test2
	}
}
