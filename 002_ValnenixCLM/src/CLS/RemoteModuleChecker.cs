using System.Collections.Generic;
using System.Diagnostics;
using Valnenix.AdminServer.Common.Cam;
using Valnenix.CLM.CLS.Definitions;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.Diagnostics;
using Valnenix.PCAS.ServerInterface;

namespace Valnenix.CLM.CLS
{
    /// <summary>
    /// Talks to one license module of the Central License Service. Module commands carry the
    /// module's position in the server's module list, the operation name and its arguments; the
    /// answer is a SecurityCommandResponse whose Results is an object array.
    /// </summary>
    internal abstract class RemoteModuleChecker
    {
        private readonly ClientAccessModule _clientAccessModule;
        private readonly uint _sessionNumber;
        private readonly int _moduleIndex;

        /// <summary>
        /// Constructor: asks the module whether it is healthy
        /// </summary>
        /// <param name="clientAccessModule">The connection to the server</param>
        /// <param name="sessionNumber">The session of the license service</param>
        /// <param name="moduleIndex">The module's position in the server's module list</param>
        /// <param name="succeeded">Whether the module answered as healthy</param>
        protected RemoteModuleChecker(ClientAccessModule clientAccessModule, uint sessionNumber, int moduleIndex, out bool succeeded)
        {
            _clientAccessModule = clientAccessModule;
            _sessionNumber = sessionNumber;
            _moduleIndex = moduleIndex;
            try
            {
                Query("Health");
                succeeded = true;
            }
            catch (LicensingException ex)
            {
                Logger.Write("License module " + moduleIndex + " is not healthy: " + ex.Message, TraceLevel.Warning);
                succeeded = false;
            }
        }

        /// <summary>
        /// Asks the module something
        /// </summary>
        protected object[] Query(string operation, params object[] arguments)
        {
            return Execute(SecurityCommandCodes.ModuleQuery, operation, arguments);
        }

        /// <summary>
        /// Adds something to the module's license
        /// </summary>
        protected object[] Add(string operation, params object[] arguments)
        {
            return Execute(SecurityCommandCodes.ModuleAdd, operation, arguments);
        }

        private object[] Execute(SecurityCommandCodes command, string operation, object[] arguments)
        {
            List<object> param = new List<object> { _moduleIndex, operation };
            param.AddRange(arguments);

            object untypedObject;
            if (!_clientAccessModule.DoServiceCommand(_sessionNumber, (uint)command, param.AsReadOnly(), out untypedObject))
            {
                throw new LicensingException((int)ServerErrorCode.BadInternalLogic, operation + " command failed");
            }

            SecurityCommandResponse response;
            if (!Definitions.Definitions.CrackTypedValueOutOfGenericObject(untypedObject, out response))
            {
                throw new LicensingException((int)ServerErrorCode.BadInternalLogic, operation + " command did not return SecurityCommandResponse.");
            }

            if (response.ErrorCode != ServerErrorCode.ok)
            {
                throw new LicensingException((int)response.ErrorCode, operation + " command returned error.");
            }

            object[] results;
            if (!Definitions.Definitions.CrackTypedValueOutOfGenericObject(response.Results, out results))
            {
                results = new object[0];
            }

            return results;
        }

        /// <summary>
        /// Takes the typed result at a position of an answer
        /// </summary>
        protected static T Result<T>(object[] results, int index)
        {
            T value;
            if (index >= results.Length || !Definitions.Definitions.CrackTypedValueOutOfGenericObject(results[index], out value))
            {
                throw new LicensingException((int)ServerErrorCode.BadInternalLogic, "Unexpected module answer.");
            }

            return value;
        }
    }
}
