// Stands in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which NuGet does not serve:
// the service, its credentials, the enums and the errors that 001_ExchangeWebServices uses. Requests go
// to an in-memory mailbox in this process (MailboxStore), never to the network.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
	/// <summary>
	/// The binding to one mailbox. Url is the setting that picks it: it must name this machine
	/// (http or https on localhost, 127.0.0.1 or ::1), and each distinct Url has its own in-memory
	/// mailbox for the life of the process.
	/// </summary>
	public class ExchangeService
	{
		/// <summary>The mailbox address; only loopback http(s) addresses are served.</summary>
		public Uri Url { get; set; }

		/// <summary>The credentials sent with each request.</summary>
		public ExchangeCredentials Credentials { get; set; }

		internal MailboxStore Store
		{
			get
			{
				if (Url == null)
				{
					throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
				}
				if ((Url.Scheme != Uri.UriSchemeHttp && Url.Scheme != Uri.UriSchemeHttps) || !Url.IsLoopback)
				{
					throw new InvalidOperationException("The request failed: " + Url + " is not an address on this machine.");
				}
				return MailboxStore.For(Url);
			}
		}
	}

	/// <summary>Credentials that a service sends with its requests.</summary>
	public abstract class ExchangeCredentials
	{
	}

	/// <summary>An OAuth bearer token. The in-memory mailbox asks for no credentials, so it is not kept.</summary>
	public sealed class OAuthCredentials : ExchangeCredentials
	{
		public OAuthCredentials(string token)
		{
		}
	}

	public enum WellKnownFolderName
	{
		MsgFolderRoot,
		PublicFoldersRoot,
		Inbox,
		Drafts,
		Tasks,
		Contacts,
	}

	public enum DeleteMode
	{
		HardDelete,
	}

	public enum ConflictResolutionMode
	{
		AutoResolve,
	}

	/// <summary>The mailbox answered with an error, such as an id that it does not hold.</summary>
	public class ServiceResponseException : Exception
	{
		public ServiceResponseException(string message) : base(message)
		{
		}
	}

	/// <summary>A property was read that the object was not loaded with.</summary>
	public class ServiceObjectPropertyException : Exception
	{
		public ServiceObjectPropertyException(string message) : base(message)
		{
		}
	}
}
