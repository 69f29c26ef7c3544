namespace Theta
{
    /// <summary>
    /// MaskType: shape of the opening of the mask
    /// </summary>
    public enum MaskType { Rect, Cyl };
}
