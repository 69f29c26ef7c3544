namespace Theta
{ 
    /// <summary>
    /// ObnovikSource
    /// </summary>
    public enum ObnovikSource { unknown, obnovik, renishaw };
}
