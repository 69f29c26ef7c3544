namespace Theta 
{
    /// <summary>
    /// an interface used to describe objects that can report task percentage completion
    /// </summary>
    public interface IPercentageProvider
    {
        /// <summary>
        /// Is the task currently running aborting?
        /// </summary>
        bool Aborting { get; set; }

        /// <summary>
        /// the percentage of the parent task's completion for this child task (0-100%)
        /// </summary>
        float Percentage { get; }
    }
}
