namespace Valnenix.Controls
{
    /// <summary>
    /// How the progress of a stage is shown.
    /// </summary>
    public enum ProgressStageType
    {
        /// <summary>
        /// A bar filled to the percentage complete.
        /// </summary>
        Percentage,

        /// <summary>
        /// A moving bar for work of unknown length.
        /// </summary>
        Marquee
    }
}
