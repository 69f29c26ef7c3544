namespace ThetaWPF
{
    /// <summary>
    /// ZaberCommands: Zaber binary-protocol command numbers sent to the stage
    /// </summary>
    public enum ZaberCommands
    {
        MoveAbsolute = 20,
        MoveRelative = 21,
        ReturnPosition = 60
    }
}
