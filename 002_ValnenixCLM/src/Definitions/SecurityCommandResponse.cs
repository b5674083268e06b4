using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.CLS.Definitions
{
    /// <summary>
    /// The answer of the Central License Service to a command.
    /// </summary>
    internal class SecurityCommandResponse
    {
        /// <summary>
        /// ok, or why the command failed
        /// </summary>
        internal ServerErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// The command's result; its type depends on the command
        /// </summary>
        internal object Results { get; private set; }
    }
}
