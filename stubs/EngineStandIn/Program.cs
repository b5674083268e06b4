// Stands in for the native mail engine that loads the Exchange adapter (001_ExchangeWebServices).
// The real engine is a 32-bit native host that is not part of this suite. This program plays its
// part: it binds an ExchangeService to the EWS replacement's in-memory mailbox through a Url on
// this machine, lays out the engine's objects below 4 GB, calls the adapter's functions as the
// engine does and prints what each call gave.
using System;
using Microsoft.Exchange.WebServices.Data;

namespace EngineStandIn
{
    internal static class Program
    {
        /// <summary>The setting that points the adapter's service at this machine's in-memory mailbox.</summary>
        public const string MailboxUrl = "https://localhost/EWS/Exchange.asmx";

        private static int Main()
        {
            ExchangeService service = new ExchangeService { Url = new Uri(MailboxUrl) };
            int failed = 0;
            failed += Run("saving", print => MailboxJobs.Saving(service, print));
            failed += Run("deleting", print => MailboxJobs.Deleting(service, print));
            failed += Run("state", print => MailboxJobs.State(service, print));
            failed += Run("property sets", print => MailboxJobs.PropertySets(service, print));
            failed += Run("attachments", print => MailboxJobs.Attachments(service, print));
            failed += Run("tokens", print => TokenJobs.Tokens(print));
            failed += Run("token refresher", print => TokenJobs.Refresher(service, print));
            failed += Run("MSAL logger", print => TokenJobs.Logger(print));
            failed += Run("engine-side pieces", print => EnginePieceJobs.Run(service, print));
            Console.WriteLine(failed == 0 ? "all ran" : failed + " failed");
            return failed == 0 ? 0 : 1;
        }

        private static int Run(string name, Action<Action<string>> body)
        {
            Console.WriteLine($"{name}:");
            try
            {
                body(line => Console.WriteLine("  " + line));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"  FAILED: {ex.GetType().Name}: {ex.Message}");
                Console.WriteLine(ex.StackTrace);
                return 1;
            }
        }
    }
}
