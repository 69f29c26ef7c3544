/*
 * Lists chart kinds, where defaultChart is the only value and equals zero.
 */
namespace Theta
{
    public enum ETDRSChartType { defaultChart };
}
