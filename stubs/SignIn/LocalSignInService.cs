// Stands in for the sign-in service (the OAuth 2.0 / OpenID Connect authority) that the Exchange
// adapter asks for tokens through MSAL. It is reached only through MSAL's extension points: MSAL's
// HTTP requests go to LocalSignInService as its IMsalHttpClientFactory and are answered in this
// process, and the interactive sign-in page is LocalSignInService as its ICustomWebUi. Only
// authorities on this machine (localhost, 127.0.0.1, ::1) are served; any other address fails as
// unreachable. The adapter picks it with the settings Valnenix.SignIn.Authority=https://localhost/
// and Valnenix.SignIn.Service=SignIn.LocalSignInService, SignInStandIn.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;

namespace SignIn
{
	/// <summary>
	/// A sign-in service on this machine: the sign-in page signs in the user that the request hints
	/// at (or DefaultUser) and hands back an authorization code; the token endpoint redeems codes
	/// and refresh tokens for new tokens. Codes and refresh tokens are kept for the life of the
	/// process and shared by every instance.
	/// </summary>
	public sealed class LocalSignInService : IMsalHttpClientFactory, ICustomWebUi
	{
		/// <summary>The user signed in when the request names none.</summary>
		public const string DefaultUser = "user@localhost";

		/// <summary>Lifetime of the access tokens issued, in seconds.</summary>
		private const int TokenLifetimeSeconds = 3600;

		private static readonly Dictionary<string, Grant> s_codes = new Dictionary<string, Grant>();

		private static readonly Dictionary<string, Grant> s_refreshTokens = new Dictionary<string, Grant>();

		private sealed class Grant
		{
			public string ClientId;
			public string Tenant;
			public string User;
			public string Scope;
		}

		public HttpClient GetHttpClient()
		{
			return new HttpClient(new Handler());
		}

		/// <summary>The sign-in page: signs the user in at once and redirects with a code.</summary>
		public Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
		{
			RequireThisMachine(authorizationUri);
			NameValueCollection query = ParseForm(authorizationUri.Query);
			Grant grant = new Grant
			{
				ClientId = query["client_id"],
				Tenant = TenantOf(authorizationUri),
				User = DefaultUser,
				Scope = query["scope"],
			};
			string code = NewSecret();
			lock (s_codes)
			{
				s_codes.Add(code, grant);
			}
			UriBuilder back = new UriBuilder(redirectUri)
			{
				Query = "code=" + Uri.EscapeDataString(code) + "&state=" + Uri.EscapeDataString(query["state"] ?? string.Empty),
			};
			return Task.FromResult(back.Uri);
		}

		private static void RequireThisMachine(Uri uri)
		{
			if (!uri.IsLoopback)
			{
				throw new HttpRequestException("The sign-in service " + uri.Host + " is not on this machine.");
			}
		}

		/// <summary>The tenant is the first segment of the authority's path.</summary>
		private static string TenantOf(Uri uri)
		{
			return uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0];
		}

		private static string NewSecret()
		{
			byte[] bytes = new byte[32];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			return Base64Url(bytes);
		}

		private static string Base64Url(byte[] bytes)
		{
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		private static string Base64Url(string text)
		{
			return Base64Url(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>The user's object id: the same for the same name, so MSAL sees one account.</summary>
		private static Guid ObjectIdOf(string user)
		{
			using (MD5 md5 = MD5.Create())
			{
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(user.ToLowerInvariant())));
			}
		}

		/// <summary>
		/// Writes the text as a JSON string. System.Web is not used here: under Mono its encoder
		/// switches the process to the web configuration, and the host's appSettings read empty.
		/// </summary>
		private static string Json(string text)
		{
			StringBuilder json = new StringBuilder("\"");
			foreach (char c in text ?? string.Empty)
			{
				if (c == '"' || c == '\\')
				{
					json.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					json.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					json.Append(c);
				}
			}
			return json.Append('"').ToString();
		}

		/// <summary>Reads a query string or form body of name=value pairs, as MSAL sends them.</summary>
		private static NameValueCollection ParseForm(string text)
		{
			NameValueCollection values = new NameValueCollection();
			foreach (string pair in text.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split(new[] { '=' }, 2);
				values[Unescape(parts[0])] = parts.Length > 1 ? Unescape(parts[1]) : string.Empty;
			}
			return values;
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		private sealed class Handler : HttpMessageHandler
		{
			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				RequireThisMachine(request.RequestUri);
				if (request.Method != HttpMethod.Post || !request.RequestUri.AbsolutePath.EndsWith("/oauth2/v2.0/token", StringComparison.Ordinal))
				{
					return Answer(HttpStatusCode.NotFound, "{\"error\":\"not_found\"}");
				}
				NameValueCollection form = ParseForm(await request.Content.ReadAsStringAsync().ConfigureAwait(false));
				switch (form["grant_type"])
				{
					case "authorization_code":
						return Redeem(s_codes, form["code"], form);
					case "refresh_token":
						return Redeem(s_refreshTokens, form["refresh_token"], form);
					default:
						return Error("unsupported_grant_type", "Only authorization codes and refresh tokens are accepted.");
				}
			}

			private static HttpResponseMessage Redeem(Dictionary<string, Grant> grants, string secret, NameValueCollection form)
			{
				Grant grant;
				lock (grants)
				{
					if (!grants.TryGetValue(secret ?? string.Empty, out grant))
					{
						return Error("invalid_grant", "The code or refresh token is unknown or was already used.");
					}
					grants.Remove(secret);
				}
				return Issue(grant, form);
			}

			private static HttpResponseMessage Issue(Grant grant, NameValueCollection form)
			{
				string refreshToken = NewSecret();
				lock (s_refreshTokens)
				{
					s_refreshTokens.Add(refreshToken, grant);
				}

				string objectId = ObjectIdOf(grant.User).ToString();
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				string idToken = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(
					"{\"aud\":" + Json(grant.ClientId) + ",\"iss\":" + Json("https://localhost/" + grant.Tenant + "/v2.0")
					+ ",\"iat\":" + now + ",\"nbf\":" + now + ",\"exp\":" + (now + TokenLifetimeSeconds)
					+ ",\"name\":" + Json(grant.User) + ",\"preferred_username\":" + Json(grant.User)
					+ ",\"oid\":" + Json(objectId) + ",\"tid\":" + Json(grant.Tenant) + ",\"ver\":\"2.0\"}") + ".";
				string clientInfo = Base64Url("{\"uid\":" + Json(objectId) + ",\"utid\":" + Json(grant.Tenant) + "}");
				string scope = form["scope"] ?? grant.Scope;
				string body = "{\"token_type\":\"Bearer\",\"scope\":" + Json(scope)
					+ ",\"expires_in\":" + TokenLifetimeSeconds + ",\"ext_expires_in\":" + TokenLifetimeSeconds
					+ ",\"access_token\":" + Json(NewSecret()) + ",\"refresh_token\":" + Json(refreshToken)
					+ ",\"id_token\":" + Json(idToken) + ",\"client_info\":" + Json(clientInfo) + "}";
				return Answer(HttpStatusCode.OK, body);
			}

			private static HttpResponseMessage Error(string error, string description)
			{
				return Answer(HttpStatusCode.BadRequest, "{\"error\":" + Json(error) + ",\"error_description\":" + Json(description) + "}");
			}

			private static HttpResponseMessage Answer(HttpStatusCode status, string body)
			{
				return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
			}
		}
	}
}
