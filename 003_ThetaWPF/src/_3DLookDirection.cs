namespace ThetaWPF
{
    /// <summary>
    /// _3DLookDirection: direction in which the camera of a 3D plot looks
    /// </summary>
    public enum _3DLookDirection
    {
        plusX,
        minusX,
        plusY,
        minusY,
        plusZ,
        minusZ
    }
}
