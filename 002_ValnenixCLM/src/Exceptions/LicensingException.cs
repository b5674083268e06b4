using System;

namespace Valnenix.CLM.CLS.Exceptions
{
    /// <summary>
    /// A licensing failure with its error code: a client error code, or a server error code
    /// where the Central License Service answered.
    /// </summary>
    [Serializable]
    internal class LicensingException : Exception
    {
        /// <summary>
        /// Constructor for a failure without a code
        /// </summary>
        internal LicensingException(string message)
            : this(0, message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal LicensingException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// The error code
        /// </summary>
        internal int ErrorCode { get; private set; }
    }
}
