namespace Theta
{
    /// <summary>
    /// KeratometryType: either anterior or posterior cornea
    /// </summary>
    public enum KeratometryType { Anterior, Posterior };
}
