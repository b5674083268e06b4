using System;
using System.Security.Cryptography;
using System.Text;

namespace Valnenix.CLM.SharedTypes.ApplicationIds
{
    /// <summary>
    /// Gives the applications of the suite their identifiers.
    /// </summary>
    internal static class ApplicationIds
    {
        /// <summary>
        /// The identifier of an application, derived from its name so that it stays the same
        /// from run to run
        /// </summary>
        /// <param name="applicationName">The application's name</param>
        internal static ApplicationId FromName(string applicationName)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new ApplicationId(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(applicationName))));
            }
        }
    }
}
