using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;

namespace MSAL
{
    /// <summary>
    /// Acquires the adapter's tokens through MSAL and keeps each client application under a key, so
    /// that TokenRefresher can renew the token later through the same application and account.
    /// Two settings (appSettings, else environment variables of the same name) choose the sign-in
    /// service: Valnenix.SignIn.Authority, the authority root that the tenant id is appended to
    /// (unset: the public cloud), and Valnenix.SignIn.Service, the type ("Type, Assembly") of an
    /// object that MSAL sends its requests through (IMsalHttpClientFactory) and, for interactive
    /// sign-in, shows the sign-in page (ICustomWebUi).
    /// </summary>
    internal static class MsalTokenSource
    {
        private const string AuthoritySetting = "Valnenix.SignIn.Authority";

        private const string ServiceSetting = "Valnenix.SignIn.Service";

        /// <summary>Where the sign-in page sends the user back to: this machine.</summary>
        private const string RedirectUri = "http://localhost";

        private static readonly Dictionary<ulong, Registration> s_registrations = new Dictionary<ulong, Registration>();

        private static ulong s_lastKey;

        private sealed class Registration
        {
            public IPublicClientApplication Application;
            public string[] Scopes;
        }

        /// <summary>The permissions that a Scope asks for.</summary>
        private static string[] ScopesOf(Scope scope)
        {
            return new[] { scope == Scope.ExchangeUser ? "https://outlook.office365.com/EWS.AccessAsUser.All" : "https://outlook.office365.com/.default" };
        }

        /// <summary>
        /// Signs in interactively for scope and registers the application under a new key (from 1).
        /// </summary>
        internal static AuthenticationResult Acquire(string clientId, string tenantId, Scope scope, out ulong appKey)
        {
            object service = CreateService();
            PublicClientApplicationBuilder builder = PublicClientApplicationBuilder.Create(clientId)
                .WithRedirectUri(RedirectUri)
                .WithLogging(new MSALLogger(), false);
            string authority = ConfigurationManager.AppSettings[AuthoritySetting];
            if (string.IsNullOrEmpty(authority))
            {
                builder = builder.WithAuthority(AzureCloudInstance.AzurePublic, tenantId);
            }
            else
            {
                builder = builder.WithAuthority(authority.TrimEnd('/') + "/" + tenantId, false).WithInstanceDiscovery(false);
            }
            if (service is IMsalHttpClientFactory httpClientFactory)
            {
                builder = builder.WithHttpClientFactory(httpClientFactory);
            }
            Registration registration = new Registration { Application = builder.Build(), Scopes = ScopesOf(scope) };

            AcquireTokenInteractiveParameterBuilder interactive = registration.Application.AcquireTokenInteractive(registration.Scopes);
            if (service is ICustomWebUi webUi)
            {
                interactive = interactive.WithCustomWebUi(webUi);
            }
            AuthenticationResult result = interactive.ExecuteAsync().GetAwaiter().GetResult();

            lock (s_registrations)
            {
                appKey = ++s_lastKey;
                s_registrations.Add(appKey, registration);
            }
            return result;
        }

        /// <summary>
        /// Renews the token of the application registered under appKey without user interaction,
        /// for the account of mailbox (or the application's first account).
        /// </summary>
        internal static AuthenticationResult Refresh(ulong appKey, string mailbox)
        {
            Registration registration;
            lock (s_registrations)
            {
                if (!s_registrations.TryGetValue(appKey, out registration))
                {
                    throw new ArgumentException("No client application is registered under key " + appKey + ".", nameof(appKey));
                }
            }
            IEnumerable<IAccount> accounts = registration.Application.GetAccountsAsync().GetAwaiter().GetResult();
            IAccount account = accounts.FirstOrDefault(a => string.Equals(a.Username, mailbox, StringComparison.OrdinalIgnoreCase))
                ?? accounts.FirstOrDefault();
            return registration.Application.AcquireTokenSilent(registration.Scopes, account)
                .WithForceRefresh(true)
                .ExecuteAsync().GetAwaiter().GetResult();
        }

        private static object CreateService()
        {
            string typeName = ConfigurationManager.AppSettings[ServiceSetting];
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            return Activator.CreateInstance(Type.GetType(typeName, true));
        }
    }
}
