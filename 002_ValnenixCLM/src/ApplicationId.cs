using System;

namespace Valnenix.CLM
{
    /// <summary>
    /// The unique identifier of an application of the suite. Per-application licensing data,
    /// such as the license history, is kept under this identifier.
    /// </summary>
    internal sealed class ApplicationId
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The identifier of the application</param>
        internal ApplicationId(Guid value)
        {
            Value = value;
        }

        /// <summary>
        /// The identifier of the application
        /// </summary>
        internal Guid Value { get; private set; }

        /// <summary>
        /// The identifier in registry form, e.g. {0c5b...}
        /// </summary>
        public override string ToString()
        {
            return Value.ToString("B");
        }
    }
}
