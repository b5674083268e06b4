namespace Valnenix.CLM
{
    /// <summary>
    /// How the mailbox limit of a license is enforced.
    /// </summary>
    internal enum MailboxEnforcementType
    {
        None = 0,
        Local,
        Online,
    }
}
