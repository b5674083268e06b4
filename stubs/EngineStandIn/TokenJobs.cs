// Stands in for the native mail engine that loads the Exchange adapter (001_ExchangeWebServices):
// the sign-in side. The engine's MSAL helper object (two 32-bit string-pointer words)
// is laid out below 4 GB (EngineMemory) and the adapter's token functions are called on it as the
// engine would; MSAL reaches the sign-in stand-in (stubs/SignIn) through the settings in this
// program's App.config, which point at this machine. Each result is printed.
using System;
using System.Diagnostics;
using System.Threading;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.IdentityModel.Abstractions;
using MSAL;

namespace EngineStandIn
{
    internal static unsafe class TokenJobs
    {
        public const string ClientId = "3f2d6c1e-5b7a-4e0f-9a61-2c8e4d7b1a90";
        public const string TenantId = "5d1c8f3e-27a4-4b9e-a0c6-7e2f9b413d58";

        /// <summary>The key of the client application that Tokens signed in through, for Refresher.</summary>
        private static ulong s_appKey;

        /// <summary>Reads a string the adapter keeps through one of its getters, as the engine does: size first, then the text.</summary>
        private static string ReadToken(MSALHelpers* helpers, bool expiration, Action<string> print)
        {
            uint size = 0;
            EngineResult tooSmall = Get(helpers, expiration, null, &size);
            uint needed = size;
            ushort* buffer = (ushort*)EngineMemory.Allocate(needed * 2);
            EngineResult nullBuffer = Get(helpers, expiration, null, &size);
            EngineResult copied = Get(helpers, expiration, buffer, &size);
            string text = new string((char*)buffer);
            print($"{(expiration ? "GetTokenExpiration" : "GetAccessToken")}: empty buffer {tooSmall} (needs {needed}), null buffer of that size {nullBuffer}, copy {copied}: \"{Shorten(text)}\" ({size} with the terminator)");
            EngineMemory.Free(buffer);
            return text;
        }

        private static EngineResult Get(MSALHelpers* helpers, bool expiration, ushort* buffer, uint* size)
        {
            return expiration ? Module1.GetTokenExpiration(helpers, buffer, size) : Module1.GetAccessToken(helpers, buffer, size);
        }

        private static string Shorten(string text)
        {
            return text.Length <= 40 ? text : text.Substring(0, 37) + "...";
        }

        /// <summary>Tokens for both scopes through the sign-in stand-in, read back into the engine's buffers.</summary>
        public static void Tokens(Action<string> print)
        {
            byte* helpers = EngineMemory.Allocate(8);
            MSALHelpers* e = (MSALHelpers*)Module1.InitializeMsalHelpers((MSALHelpers*)helpers);
            uint size = 16;
            print($"InitializeMsalHelpers: slots {*(int*)helpers}/{*(int*)(helpers + 4)}; GetAccessToken before any token: {Module1.GetAccessToken(e, null, &size)}");

            ushort* clientId = EngineMemory.NewCString(ClientId);
            ushort* tenantId = EngineMemory.NewCString(TenantId);
            print($"AcquireFirstScopeToken with a null client id: {Module1.AcquireFirstScopeToken(e, null, tenantId)}; AcquireSecondScopeToken with a null tenant id: {Module1.AcquireSecondScopeToken(e, clientId, null)}");

            EngineResult first = Module1.AcquireFirstScopeToken(e, clientId, tenantId);
            print($"AcquireFirstScopeToken: {first}");
            string firstToken = ReadToken(e, false, print);
            ReadToken(e, true, print);

            EngineResult second = Module1.AcquireSecondScopeToken(e, clientId, tenantId);
            string secondToken = ReadToken(e, false, print);
            print($"AcquireSecondScopeToken: {second}, a new token: {secondToken != firstToken}");

            ulong key = 0;
            EngineResult keyResult = Module1.GetLastAppKey(e, &key);
            s_appKey = key;
            print($"GetLastAppKey: {keyResult}, key {key}");

            Module1.ResetMsalHelpers(e);
            size = 16;
            print($"ResetMsalHelpers: slots {*(int*)helpers}/{*(int*)(helpers + 4)}; GetAccessToken now: {Module1.GetAccessToken(e, null, &size)}");
        }

        /// <summary>The refresher keeps the service's OAuth credentials fresh until it is disposed.</summary>
        public static void Refresher(ExchangeService service, Action<string> print)
        {
            TimeSpan lifetime = TimeSpan.FromMilliseconds(400);
            service.Credentials = null;
            TokenRefresher refresher = new TokenRefresher(service, lifetime, SignIn.LocalSignInService.DefaultUser, s_appKey);
            refresher.StartRunning();
            Thread.Sleep(1000);
            ExchangeCredentials running = service.Credentials;
            Thread.Sleep(500);
            bool renewedAgain = !ReferenceEquals(running, service.Credentials);
            refresher.Dispose();
            Thread.Sleep(200);
            ExchangeCredentials stopped = service.Credentials;
            Thread.Sleep(800);
            print($"TokenRefresher.StartRunning (token lifetime {lifetime.TotalMilliseconds} ms): OAuth credentials set {running is OAuthCredentials}, renewed again {renewedAgain}");
            print($"TokenRefresher.Dispose: no token renewed since: {ReferenceEquals(stopped, service.Credentials)}");
        }

        /// <summary>The logger that MSAL writes through passes entries by level.</summary>
        public static void Logger(Action<string> print)
        {
            MSALLogger logger = new MSALLogger(EventLogLevel.Warning);
            string levels = "";
            foreach (EventLogLevel level in Enum.GetValues(typeof(EventLogLevel)))
            {
                levels += $" {level} {logger.IsEnabled(level)},";
            }
            print($"IsEnabled at Warning:{levels.TrimEnd(',')}; default logger at Warning: {new MSALLogger().IsEnabled(EventLogLevel.Warning)}");
            TraceCapture capture = new TraceCapture();
            Trace.Listeners.Add(capture);
            logger.Log(new LogEntry { EventLogLevel = EventLogLevel.Error, Message = "token cache miss" });
            logger.Log(new LogEntry { EventLogLevel = EventLogLevel.Verbose, Message = "request sent" });
            Trace.Listeners.Remove(capture);
            print($"Log: an Error entry and a Verbose one gave: {capture.Text.Trim()}");
        }

        /// <summary>Keeps what the adapter writes to the trace listeners.</summary>
        public sealed class TraceCapture : TraceListener
        {
            public string Text = "";

            public override void Write(string message)
            {
                Text += message;
            }

            public override void WriteLine(string message)
            {
                Text += message + " | ";
            }
        }
    }
}
