namespace Valnenix.PCAS.ServerInterface
{
    /// <summary>
    /// Commands of the Central License Service.
    /// </summary>
    internal enum SecurityCommandCodes : uint
    {
        ValidateIdentity = 1,
        GetModuleNames,
        ReadLicenseFileSection,
        ReadLicenseFileValue,
        ReadLicenseFileEnforcement,
        ModuleQuery,
        ModuleAdd,
    }
}
