namespace Valnenix.Controls
{
    /// <summary>
    /// Detail text of a progress report, appended to the report shown to the user.
    /// </summary>
    public class ProgressInfoDetail
    {
        private string detail;

        public ProgressInfoDetail(string detail)
        {
            this.detail = detail;
        }

        /// <summary>
        /// Gets the detail text.
        /// </summary>
        public string Detail
        {
            get { return detail; }
        }
    }
}
