namespace Theta
{
    /// <summary>
    /// FollowUpPeriod: the enumeration of follow-up times available in CFusion directories
    /// </summary>
    public enum FollowUpPeriod { Pre, OneDay, OneWeek, OneMonth, ThreeMonths, SixMonths, TwelveMonths }
}
