namespace Theta
{
    /// <summary>
    /// LCAmodel: the type of model used for LCA
    /// </summary>
    public enum LCAmodel { Hyperbolic };
}
