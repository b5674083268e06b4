namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Reads the licensing features that the application's configuration switches on.
    /// </summary>
    internal interface IConfigFeaturesReader
    {
        /// <summary>
        /// Whether license key codes are used instead of license files
        /// </summary>
        bool UseLicenseKeyCode();

        /// <summary>
        /// Whether the licensing server location can be selected
        /// </summary>
        bool ShouldLocationDropDownBeVisible();
    }
}
