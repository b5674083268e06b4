namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// The forms a license comes in.
    /// </summary>
    internal enum DataProviderTypes
    {
        IniFile = 0,
        KeyCode,
    }
}
