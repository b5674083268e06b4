/*
 * Exercises the Licensing and ClsAccessor APIs in sequence and prints what each call returns. Main
 * builds one ClientIdentifier and hands it to both objects, and one EncryptionDictionary that goes
 * to Licensing both directly and through its AgentNameProvider. The Licensing is disposed before
 * the ClsAccessor is created, so the two never exist at once. RunChecks receives the open
 * Licensing and prints each check's return value, discarding every out value it collects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Valnenix.CLM;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;

namespace ClmExample
{
    /// <summary>
    /// The licensing part of a sample application: it creates its Licensing, runs the license
    /// checks, reads the license string and the server location, shows the license and privacy
    /// disclosure dialogs and connects to the Central License Service, printing each result. With
    /// no license installed every check refuses. The example runs unattended: each window it opens
    /// is closed a second later through its cancel button. Run it with a fresh HOME: the Mono
    /// registry it writes lives there.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The dialogs opened below are Windows Forms windows, which need a single-threaded
        /// apartment thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var id = new ClientIdentifier("Valnenix Sample", "1.0", new Valnenix.CLM.ApplicationId(new Guid("5d0e8a52-3c1f-4b7e-9a64-2f8c1b7d4e90")));
            // The same dictionary instance is given to Licensing and to AgentNameProvider, so both
            // see the same agent entry.
            var encryption = new EncryptionDictionary { { PowerControlsAgent.Exchange, "EXA" } };
            // Main never calls Application.Run, so this Windows Forms timer ticks only while a
            // message loop runs, such as the modal loop of a dialog opened below; the timer is
            // never stopped.
            var timer = new Timer { Interval = 1000 };
            timer.Tick += (s, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    // The last entry of OpenForms is the most recently opened form, so a nested
                    // dialog is cancelled before the window that opened it, one window per tick.
                    Application.OpenForms[Application.OpenForms.Count - 1].CancelButton.PerformClick();
                }
            };
            timer.Start();

            using (var licensing = new Licensing(id, new OasConnectInfo(), AppDomain.CurrentDomain.BaseDirectory, encryption,
                new EnforcementDictionary(), new AgentNameProvider(encryption), new RegistryRootPathProvider()))
            {
                Console.WriteLine("UseLicenseKeyCode = " + licensing.UseLicenseKeyCode);
                RunChecks(licensing);

                string licenseString;
                // The out string is printed inside quotes, so a null and an empty value both show
                // as ''.
                licensing.GetLicenseStringFromRegistry(out licenseString);
                Console.WriteLine("GetLicenseStringFromRegistry = '" + licenseString + "'");
                // The path joins the temp folder with a file name this program never writes.
                Console.WriteLine("TestLicenseFile(missing) = " + licensing.TestLicenseFile(Path.Combine(Path.GetTempPath(), "missing-license.ini")));
                Console.WriteLine("TryReadServerLocation = " + Licensing.TryReadServerLocation(false));

                ClientErrorCodes.ClientErrorCode state;
                bool licenseHasChanged;
                DialogResult result = licensing.ShowLicenseDialog(null, out state, out licenseHasChanged);
                Console.WriteLine("ShowLicenseDialog = " + result + ", state = " + state + ", licenseHasChanged = " + licenseHasChanged);
                Console.WriteLine("ShowLicensePrivacyDisclosureDialog = " + licensing.ShowLicensePrivacyDisclosureDialog(null));
            }

            // A fresh OasConnectInfo is created here, because the one given to Licensing was built
            // inline and not kept.
            using (var accessor = new ClsAccessor(id, new OasConnectInfo()))
            {
                // Only LicensingException is caught; any other exception leaves Main once the
                // using block has disposed the accessor, and the IsConnectedToServer line is then
                // not printed.
                try
                {
                    accessor.ConnectAndGetReady();
                }
                catch (LicensingException x)
                {
                    Console.WriteLine("ConnectAndGetReady: " + x.Message);
                }
                Console.WriteLine("IsConnectedToServer = " + accessor.IsConnectedToServer);
            }
        }

        /// <summary>
        /// The out variables are shared between calls: each call overwrites them and none of their
        /// values is printed, so only the return values reach the console.
        /// </summary>
        static void RunChecks(Licensing licensing)
        {
            bool flag, online;
            string text;
            double days, remaining;
            DateTime? start, end;
            int number, used, length;
            decimal terabytes;
            List<Guid> unlicensed;
            SizeFormat total, current, needed;
            // A new random database id on every run; the same id goes to CheckSharePointDatabase,
            // CheckSpDatabase, ProcessSpDatabase and CheckTerabyteLimit, so those four calls
            // concern one database.
            Guid database = Guid.NewGuid();
            // One random mailbox id, used by both CheckOnlineMailboxLimit and
            // RegisterOnlineMailboxes.
            var mailboxes = new List<Guid> { Guid.NewGuid() };

            Console.WriteLine("FreeTrialModeCheck = " + licensing.FreeTrialModeCheck(null, out flag));
            Console.WriteLine("GeneralLicenseCheck = " + licensing.GeneralLicenseCheck(null));
            Console.WriteLine("GetAgentNameByKey = " + licensing.GetAgentNameByKey(null, PowerControlsAgent.Exchange, out text));
            Console.WriteLine("CheckAgentKey = " + licensing.CheckAgentKey(null, PowerControlsAgent.Exchange));
            // isDefault is declared inline in the call, unlike the other out variables declared
            // above.
            Console.WriteLine("GetExpirationInfo = " + licensing.GetExpirationInfo(null, out days, out start, out end, out flag, out bool isDefault, out online));
            Console.WriteLine("CheckExchangeServerName = " + licensing.CheckExchangeServerName(null, "EXCH01"));
            Console.WriteLine("CheckSharePointDatabase = " + licensing.CheckSharePointDatabase(null, "Content_DB", database));
            Console.WriteLine("GetHaspKeyId = " + licensing.GetHaspKeyId(true, out text));
            Console.WriteLine("GetProductEdition = '" + licensing.GetProductEdition(null) + "'");
            Console.WriteLine("GetMailboxLimit = " + licensing.GetMailboxLimit(null, out number, out flag));
            Console.WriteLine("GetTerabyteLimit = " + licensing.GetTerabyteLimit(null, out terabytes, out flag));
            Console.WriteLine("CheckOnlineActivation = " + licensing.CheckOnlineActivation(null));
            Console.WriteLine("CheckOnlineMailboxLimit = " + licensing.CheckOnlineMailboxLimit(null, mailboxes, out flag, out number, out used, out unlicensed));
            Console.WriteLine("RegisterOnlineMailboxes = " + licensing.RegisterOnlineMailboxes(null, mailboxes, out number, out used));
            Console.WriteLine("GetGracePeriodStartDateAsString = " + licensing.GetGracePeriodStartDateAsString(null, out text));
            Console.WriteLine("GetGracePeriodTotalLength = " + licensing.GetGracePeriodTotalLength(null, out length));
            Console.WriteLine("GetGracePeriodRemainingDaysCount = " + licensing.GetGracePeriodRemainingDaysCount(null, out remaining));
            Console.WriteLine("GetGracePeriodStatus = " + licensing.GetGracePeriodStatus(null));
            Console.WriteLine("GetGracePeriodFullInformation = " + licensing.GetGracePeriodFullInformation(null, out length, out remaining, out text));
            Console.WriteLine("CheckIfLicenseIsOnline = " + licensing.CheckIfLicenseIsOnline(null, out flag));
            // The same 1024 is passed to CheckSpDatabase, ProcessSpDatabase and
            // CheckTerabyteLimit.
            Console.WriteLine("CheckSpDatabase = " + licensing.CheckSpDatabase(null, database, 1024, out total, out current, out needed));
            Console.WriteLine("ProcessSpDatabase = " + licensing.ProcessSpDatabase(null, database, 1024));
            Console.WriteLine("CheckTerabyteLimit = " + licensing.CheckTerabyteLimit(null, database, 1024));
            Console.WriteLine("ActivateLicense = " + licensing.ActivateLicense(null, true));
            Console.WriteLine("IsAValidOemPath = " + licensing.IsAValidOemPath(null, "source-1", out text));
        }
    }
}
