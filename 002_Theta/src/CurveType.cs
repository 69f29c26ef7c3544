namespace Theta 
{
    /// <summary>
    /// CurveType: possible types of curves in a chart
    /// </summary>
    public enum CurveType
    {
        /// <summary>
        /// xyLine: default in most cases
        /// </summary>
        xyLine,

        /// <summary>
        /// scatter
        /// </summary>
        scatter,

        /// <summary>
        /// vertical bar plot
        /// </summary>
        barVertical
    }
}
