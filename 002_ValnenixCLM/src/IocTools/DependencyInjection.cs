using System;
using Unity;
using Valnenix.CLM;
using Valnenix.CLM.Interfaces;

namespace Valnenix.PowerControls.IocTools
{
    /// <summary>
    /// The dependency injection container of the licensing module.
    /// </summary>
    internal static class DependencyInjection
    {
        /// <summary>
        /// Holds the one container
        /// </summary>
        internal static class Container
        {
            private static readonly Lazy<IUnityContainer> instance = new Lazy<IUnityContainer>(Create);

            /// <summary>
            /// The container, created with its registrations on first use
            /// </summary>
            internal static IUnityContainer Instance
            {
                get { return instance.Value; }
            }

            private static IUnityContainer Create()
            {
                IUnityContainer container = new UnityContainer();
                container.RegisterType<IRegistryServiceFactory, RegistryServiceFactory>();
                return container;
            }
        }
    }
}
