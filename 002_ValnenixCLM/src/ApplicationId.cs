using System;

namespace Valnenix.CLM
{
    /// <summary>
    /// The unique identifier of an application of the suite. Per-application licensing data,
    /// such as the license history, is kept under this identifier.
    /// </summary>
    internal sealed class ApplicationId
    {
        private readonly Guid _value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The identifier of the application</param>
        internal ApplicationId(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// The identifier in registry form, e.g. {0c5b...}
        /// </summary>
        public override string ToString()
        {
            return _value.ToString("B");
        }
    }
}
