namespace Theta
{
    /// <summary>
    /// three released Windows operating systems, plus any other
    /// </summary>
    public enum OSType { XP, Vista, Windows7, Other }
}
