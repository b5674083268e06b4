namespace Valnenix.CLM.CLS.Definitions
{
    /// <summary>
    /// Helpers for the untyped answers of the Central License Service.
    /// </summary>
    internal static class Definitions
    {
        /// <summary>
        /// Takes a typed value out of an untyped answer
        /// </summary>
        /// <typeparam name="T">The expected type</typeparam>
        /// <param name="genericObject">The answer</param>
        /// <param name="value">The value, or default(T) when the answer is not a T</param>
        /// <returns>Whether the answer is a T</returns>
        internal static bool CrackTypedValueOutOfGenericObject<T>(object genericObject, out T value)
        {
            if (genericObject is T)
            {
                value = (T)genericObject;
                return true;
            }

            value = default(T);
            return false;
        }
    }
}
