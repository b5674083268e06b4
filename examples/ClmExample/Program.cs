using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Valnenix.CLM;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.SharedTypes.ApplicationIds;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.CLM.Tokeniser;
using Valnenix.PCAS.ServerInterface;

namespace ClmExample
{
    /// <summary>
    /// Creates the licensing of a sample application and runs its checks and dialogs with no
    /// license installed, printing each result. The dialogs are answered by a timer that clicks
    /// their buttons, so the example runs unattended under Xvfb. Run it with a fresh HOME: the
    /// Mono registry it writes lives there.
    /// </summary>
    static class Program
    {
        const string AppName = "Valnenix Sample";

        [STAThread]
        static int Main()
        {
            string work = Path.Combine(Path.GetTempPath(), "clm-example-" + Guid.NewGuid().ToString("N"));
            string exeDir = Path.Combine(work, "app", "bin");
            Directory.CreateDirectory(exeDir);
            Console.WriteLine("HOME=" + Environment.GetEnvironmentVariable("HOME") + ", application folder " + exeDir);

            var id = new ClientIdentifier(AppName, "1.0", ApplicationIds.FromName(AppName));
            var encryption = new EncryptionDictionary { { PowerControlsAgent.Exchange, "EXA" }, { PowerControlsAgent.SharePoint, "SPA" } };
            var agents = new AgentNameProvider(encryption, new Dictionary<PowerControlsAgent, string> { { PowerControlsAgent.Exchange, "Exchange Agent" } },
                new Dictionary<string, string> { { "OEM1", "Sample OEM" } });
            string historyPath = Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LICENSE_HISTORY_PATH) + "\\" + id.ApplicationId;
            string licensePath = Expander.ExpandTokenisedString(TokenisedStrings.STR_LIC_REGISTRY_PATH);

            Console.WriteLine("== 1. Creating Licensing");
            using (RegistryKey history = Registry.CurrentUser.CreateSubKey(historyPath))
            {
                history.SetValue("0", Path.Combine(work, "old", "license.ini"));
                history.SetValue("1", "sample-entry");
            }
            Console.WriteLine("history before: " + string.Join(" | ", History(historyPath)));
            var licensing = new Licensing(id, new OasConnectInfo(), exeDir, encryption, new EnforcementDictionary(), agents, new RegistryRootPathProvider());
            Console.WriteLine("UseLicenseKeyCode=" + licensing.UseLicenseKeyCode + ", UseLocationSelectionFeature=" + licensing.UseLocationSelectionFeature);
            Console.WriteLine("history after: " + string.Join(" | ", History(historyPath)));

            Console.WriteLine("== 2. Checks with no license installed");
            RunChecks(licensing);

            Console.WriteLine("== 3. The license string");
            string s;
            licensing.GetLicenseStringFromRegistry(out s);
            Console.WriteLine("nothing installed: '" + s + "'");
            string malformed = Path.Combine(work, "app", "license.ini");
            File.WriteAllText(malformed, "this is not a license file\n");
            licensing.GetLicenseStringFromRegistry(out s);
            Console.WriteLine("license.ini in the parent folder: '" + s + "'");
            File.Copy(malformed, Path.Combine(exeDir, "license.ini"));
            licensing.GetLicenseStringFromRegistry(out s);
            Console.WriteLine("license.ini beside the executable: '" + s + "'");
            Console.WriteLine("TestLicenseFile(missing) = " + licensing.TestLicenseFile(Path.Combine(work, "missing.ini")));
            Console.WriteLine("TestLicenseFile(malformed) = " + licensing.TestLicenseFile(malformed));
            File.Delete(Path.Combine(exeDir, "license.ini"));
            File.Delete(malformed);

            Console.WriteLine("== 4. ShowLicenseDialog");
            ClientErrorCodes.ClientErrorCode state;
            bool changed;
            var driver = new DialogDriver();
            driver.Then(f => driver.Report(f), f => driver.SetText(f, "LicenseComboBox", malformed), f => driver.Select(f, "LocationComboBox", "Europe"), f => driver.Click(f, "OK"));
            DialogResult r = licensing.ShowLicenseDialog(null, out state, out changed);
            Console.WriteLine("entered a string and Europe, OK: result=" + r + ", licenseHasChanged=" + changed + ", state=" + state);
            licensing.GetLicenseStringFromRegistry(out s);
            Console.WriteLine("registry license string now: '" + s + "'");
            driver.Then(f => driver.Report(f), f => driver.Click(f, "Cancel"));
            r = licensing.ShowLicenseDialog(null, out state, out changed);
            Console.WriteLine("reopened, Cancel: result=" + r + ", licenseHasChanged=" + changed + ", state=" + state);
            Console.WriteLine("checks with that string installed (location read back from the registry: " + Licensing.TryReadServerLocation(false) + "):");
            Console.WriteLine("  GeneralLicenseCheck = " + licensing.GeneralLicenseCheck(null));
            Console.WriteLine("  GetProductEdition = '" + licensing.GetProductEdition(null) + "'");

            Console.WriteLine("== 5. ShowLicensePrivacyDisclosureDialog");
            driver.Then(f => driver.Report(f), f => driver.Click(f, "Cancel"));
            Console.WriteLine("disclosure Cancel: " + licensing.ShowLicensePrivacyDisclosureDialog(null));
            driver.Then(f => driver.Click(f, "OK"), f => driver.Report(f), f => driver.Click(f, "Cancel"));
            Console.WriteLine("disclosure OK, request Cancel: " + licensing.ShowLicensePrivacyDisclosureDialog(null));
            driver.Then(f => driver.Click(f, "OK"), f => driver.SetText(f, "NameTextBox", "Sam Sample"), f => driver.SetText(f, "EmailTextBox", "sam@example.invalid"),
                f => driver.Click(f, "OK"), f => driver.Report(f), f => driver.Click(f, "OK"));
            Console.WriteLine("disclosure OK, request OK: " + licensing.ShowLicensePrivacyDisclosureDialog(null));

            Console.WriteLine("== 6. Server location");
            Registry.CurrentUser.CreateSubKey(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH))
                .DeleteValue(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LOCATION_KEY_NAME), false);
            Console.WriteLine("TryReadServerLocation(false), no value: " + Licensing.TryReadServerLocation(false));
            try
            {
                Licensing.TryReadServerLocation(true);
            }
            catch (LicensingException x)
            {
                Console.WriteLine("TryReadServerLocation(true), no value: LicensingException " + (ClientErrorCodes.ClientErrorCode)x.ErrorCode + ": " + x.Message);
            }
            using (var fresh = new Licensing(id, new OasConnectInfo(), exeDir, encryption, new EnforcementDictionary(), agents, new RegistryRootPathProvider()))
            {
                Console.WriteLine("deduced through a new Licensing (string installed, name contains Valnenix): GeneralLicenseCheck = " + fresh.GeneralLicenseCheck(null));
            }

            Console.WriteLine("== 7. ClsAccessor");
            using (var accessor = new ClsAccessor(id, new OasConnectInfo()))
            {
                driver.Then(f => driver.Report(f), f => driver.Click(f, "Retry"), f => driver.Report(f), f => driver.Click(f, "OK"));
                try
                {
                    accessor.ConnectAndGetReady();
                }
                catch (LicensingException x)
                {
                    Console.WriteLine("ConnectAndGetReady: LicensingException " + (ServerErrorCode)x.ErrorCode + ": " + x.Message);
                }
                Console.WriteLine("IsConnectedToServer=" + accessor.IsConnectedToServer + ", IsReadyForChecks=" + accessor.IsReadyForChecks + ", ServerAddress=" + accessor.ServerAddress);
                int remaining, total;
                double days;
                bool unlimited;
                Console.WriteLine("DoesClientHaveSeat=" + accessor.DoesClientHaveSeat(out remaining, out total) + " (" + remaining + "/" + total + ")");
                accessor.GetDaysRemaining(out days, out unlimited);
                Console.WriteLine("GetDaysRemaining: " + days + " unlimited=" + unlimited);
                Console.WriteLine("IsDatabaseQuotaLicensed=" + accessor.IsDatabaseQuotaLicensed("Content_DB", Guid.Empty, out remaining) + ", AddDatabaseToQuotaLicense=" + accessor.AddDatabaseToQuotaLicense("Content_DB", Guid.Empty));
                Console.WriteLine("IsServerQuotaLicensed=" + accessor.IsServerQuotaLicensed("EXCH01", out remaining) + ", AddServerToQuotaLicense=" + accessor.AddServerToQuotaLicense("EXCH01"));
                accessor.Disconnect();
                Console.WriteLine("after Disconnect: IsConnectedToServer=" + accessor.IsConnectedToServer + ", IsReadyForChecks=" + accessor.IsReadyForChecks);
                accessor.Dispose();
                try
                {
                    accessor.Disconnect();
                }
                catch (ObjectDisposedException)
                {
                    Console.WriteLine("after Dispose: Disconnect throws ObjectDisposedException");
                }
            }

            Console.WriteLine("== 1. Dispose");
            licensing.Dispose();
            try
            {
                licensing.GeneralLicenseCheck(null);
            }
            catch (ObjectDisposedException)
            {
                Console.WriteLine("after Dispose: GeneralLicenseCheck throws ObjectDisposedException");
            }

            Directory.Delete(work, true);
            return driver.Pending == 0 ? 0 : 1;
        }

        static void RunChecks(Licensing licensing)
        {
            bool flag, online;
            string text;
            double days, remaining;
            DateTime? start, end;
            int number, used, length;
            decimal tb;
            List<Guid> unlicensed;
            SizeFormat a, b, c;
            Guid db = Guid.NewGuid();
            var mailboxes = new List<Guid> { Guid.NewGuid() };

            Console.WriteLine("FreeTrialModeCheck = " + licensing.FreeTrialModeCheck(null, out flag) + ", isFreeTrial=" + flag);
            Console.WriteLine("GeneralLicenseCheck = " + licensing.GeneralLicenseCheck(null));
            Console.WriteLine("GetAgentNameByKey(Exchange) = " + licensing.GetAgentNameByKey(null, PowerControlsAgent.Exchange, out text) + ", name='" + text + "'");
            Console.WriteLine("CheckAgentKey(SharePoint) = " + licensing.CheckAgentKey(null, PowerControlsAgent.SharePoint));
            Console.WriteLine("GetExpirationInfo = " + licensing.GetExpirationInfo(null, out days, out start, out end, out flag, out bool def, out online) + ", days=" + days + ", online=" + online);
            Console.WriteLine("CheckExchangeServerName(EXCH01) = " + licensing.CheckExchangeServerName(null, "EXCH01"));
            Console.WriteLine("CheckSharePointDatabase = " + licensing.CheckSharePointDatabase(null, "Content_DB", db));
            Console.WriteLine("GetHaspKeyId(true) = " + licensing.GetHaspKeyId(true, out text) + " '" + text + "', GetHaspKeyId(false) = " + licensing.GetHaspKeyId(false, out text));
            Console.WriteLine("GetProductEdition = '" + licensing.GetProductEdition(null) + "'");
            Console.WriteLine("GetMailboxLimit = " + licensing.GetMailboxLimit(null, out number, out flag) + ", limit=" + number + ", enforced=" + flag);
            Console.WriteLine("GetTerabyteLimit = " + licensing.GetTerabyteLimit(null, out tb, out flag) + ", limit=" + tb + ", enforced=" + flag);
            Console.WriteLine("CheckOnlineActivation = " + licensing.CheckOnlineActivation(null));
            Console.WriteLine("CheckOnlineMailboxLimit = " + licensing.CheckOnlineMailboxLimit(null, mailboxes, out flag, out number, out used, out unlicensed) + ", max=" + number + ", unlicensed=" + (unlicensed == null ? "null" : unlicensed.Count.ToString()));
            Console.WriteLine("RegisterOnlineMailboxes = " + licensing.RegisterOnlineMailboxes(null, mailboxes, out number, out used));
            Console.WriteLine("GetGracePeriodStartDateAsString = " + licensing.GetGracePeriodStartDateAsString(null, out text) + " '" + text + "'");
            Console.WriteLine("GetGracePeriodTotalLength = " + licensing.GetGracePeriodTotalLength(null, out length) + " " + length);
            Console.WriteLine("GetGracePeriodRemainingDaysCount = " + licensing.GetGracePeriodRemainingDaysCount(null, out remaining) + " " + remaining);
            Console.WriteLine("GetGracePeriodStatus = " + licensing.GetGracePeriodStatus(null));
            Console.WriteLine("GetGracePeriodFullInformation = " + licensing.GetGracePeriodFullInformation(null, out length, out remaining, out text));
            Console.WriteLine("CheckIfLicenseIsOnline = " + licensing.CheckIfLicenseIsOnline(null, out flag) + ", online=" + flag);
            Console.WriteLine("CheckSpDatabase = " + licensing.CheckSpDatabase(null, db, 1024, out a, out b, out c) + ", total=" + (a == null ? "null" : a.ToString()));
            Console.WriteLine("ProcessSpDatabase = " + licensing.ProcessSpDatabase(null, db, 1024));
            Console.WriteLine("CheckTerabyteLimit = " + licensing.CheckTerabyteLimit(null, db, 1024));
            Console.WriteLine("IsConnectedToServer=" + licensing.IsConnectedToServer + ", IsExchangeQuotaLicensingEnabled=" + licensing.IsExchangeQuotaLicensingEnabled +
                              ", IsSharePointQuotaLicensingEnabled=" + licensing.IsSharePointQuotaLicensingEnabled);
            Console.WriteLine("ActivateLicense without confirmation = " + licensing.ActivateLicense(null, false));
            var driver = new DialogDriver();
            driver.Then(f => driver.Report(f), f => driver.Click(f, "No"));
            Console.WriteLine("ActivateLicense, confirmation declined = " + licensing.ActivateLicense(null, true));
            driver.Then(f => driver.Click(f, "Yes"));
            Console.WriteLine("ActivateLicense, confirmation accepted = " + licensing.ActivateLicense(null, true));
            Console.WriteLine("IsAValidOemPath = " + licensing.IsAValidOemPath(null, "source-1", out text) + " '" + text + "'");
        }

        static IEnumerable<string> History(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                return key == null ? new string[0] : key.GetValueNames().OrderBy(n => n).Select(n => n + "=" + key.GetValue(n)).ToArray();
            }
        }
    }
}
