namespace Valnenix.Controls
{
    /// <summary>
    /// Handler of an event that carries no arguments.
    /// </summary>
    public delegate void NoArgsEventHandler();
}
