namespace ThetaWPF
{
    /// <summary>
    /// YNUtype: the worked thick-lens scenarios of the YNU ray trace
    /// </summary>
    public enum YNUtype
    {
        Scenario1,
        Scenario2,
        Scenario3,
        Scenario4,
        Scenario5,
        Scenario6,
        Scenario7,
        Scenario8,
        Scenario9,
        Scenario10,
        Scenario11,
        Scenario12
    }
}
