/*
 * Tests Licensing starting from no installed license: the refusal code and out values of each
 * check, the order in which the license string is looked for, license file tests, the license and
 * privacy dialogs, and when the stored server location is read or required. Dialog tests queue
 * their answers in a DialogScript before calling the method that opens the dialog.
 * OtherApplicationLicensingTests repeats one check under another application name, where no
 * location is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Valnenix.CLM;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.CLM.SharedTypes.ClientErrorCodes;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.CLM.Tokeniser;
using Valnenix.Controls.Licensing;
using Xunit;

using Code = Valnenix.CLM.SharedTypes.ClientErrorCodes.ClientErrorCodes.ClientErrorCode;

namespace Valnenix.Tests.CLM
{
    public class LicensingTests : ClmTestBase
    {
        static string HistoryPath(ClientIdentifier id)
        {
            // History lives under a subkey named by the application id, so each instance's fresh
            // id gives it an empty history.
            return Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LICENSE_HISTORY_PATH) + "\\" + id.ApplicationId;
        }

        static string[] History(ClientIdentifier id)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(HistoryPath(id)))
            {
                var values = new List<string>();
                // Reads the values named 0, 1, 2 and so on up to the first missing one, so a gap
                // ends the list; a missing key gives an empty array.
                for (int i = 0; key != null && key.GetValue(i.ToString()) != null; i++)
                {
                    values.Add((string)key.GetValue(i.ToString()));
                }

                return values.ToArray();
            }
        }

        [Fact]
        public void Creating_WithKeyCodes_DropsLicenseFilesFromHistory_AndDisposeEndsUse()
        {
            // Three entries, of which the second is a license file path.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(HistoryPath(Id)))
            {
                key.SetValue("0", "first entry");
                key.SetValue("1", @"C:\Licenses\LICENSE.INI");
                key.SetValue("2", "third entry");
            }

            Licensing licensing = NewLicensing();

            Assert.True(licensing.UseLicenseKeyCode);
            // The file path is expected to be dropped and the rest renumbered: History stops at
            // the first gap, so "third entry" must now sit under "1".
            Assert.Equal(new[] { "first entry", "third entry" }, History(Id));
            licensing.Dispose();
            // After Dispose, each call is expected to throw ObjectDisposedException; the base
            // class disposes it once more at the end of the test.
            Assert.Throws<ObjectDisposedException>(() => licensing.GeneralLicenseCheck(null));
            string s;
            Assert.Throws<ObjectDisposedException>(() => licensing.GetLicenseStringFromRegistry(out s));
        }

        [Fact]
        public void Checks_WithNoLicense_GiveTheirRefusals()
        {
            Licensing licensing = NewLicensing();
            bool isFreeTrial, enforced;
            string text;
            int limit, used;
            decimal terabytes;
            List<Guid> unlicensed;
            SizeFormat total, current, needed;
            double days;
            DateTime? start, end;
            bool unlimited, defaultLicense, online;

            // Each check is asserted with its own code: most give LicenseNotValid, the agent
            // checks UnknownAgent, the Exchange and SharePoint name checks mapping errors, and the
            // online activation check its own failure.
            Assert.Equal(Code.LicenseNotValid, licensing.FreeTrialModeCheck(null, out isFreeTrial));
            Assert.False(isFreeTrial);
            Assert.Equal(Code.LicenseNotValid, licensing.GeneralLicenseCheck(null));
            Assert.Equal(Code.LicenseNotValid, licensing.GetExpirationInfo(null, out days, out start, out end, out unlimited, out defaultLicense, out online));
            Assert.False(online);
            Assert.Null(end);
            Assert.Equal(Code.UnknownAgent, licensing.GetAgentNameByKey(null, PowerControlsAgent.Exchange, out text));
            Assert.Equal(Code.UnknownAgent, licensing.CheckAgentKey(null, PowerControlsAgent.Exchange));
            Assert.Equal(Code.MappingError, licensing.CheckExchangeServerName(null, "EXCH01"));
            Assert.Equal(Code.DatabaseMappingError, licensing.CheckSharePointDatabase(null, "DB", Guid.NewGuid()));
            Assert.False(licensing.GetHaspKeyId(true, out text));
            Assert.Equal("", licensing.GetProductEdition(null));
            // Even with no limit type, enforced is expected to come back true.
            Assert.Equal(MailboxEnforcementType.None, licensing.GetMailboxLimit(null, out limit, out enforced));
            Assert.True(enforced);
            Assert.Equal(TerabyteEnforcementType.None, licensing.GetTerabyteLimit(null, out terabytes, out enforced));
            Assert.Equal(Code.OnlineActivationCheckFailed, licensing.CheckOnlineActivation(null));
            Assert.Equal(Code.LicenseNotValid, licensing.CheckOnlineMailboxLimit(null, new List<Guid> { Guid.NewGuid() }, out enforced, out limit, out used, out unlicensed));
            Assert.Null(unlicensed);
            Assert.Equal(Code.LicenseNotValid, licensing.GetGracePeriodStatus(null));
            Assert.Equal(Code.LicenseNotValid, licensing.CheckSpDatabase(null, Guid.NewGuid(), 10, out total, out current, out needed));
            Assert.Null(total);
            Assert.Equal(Code.LicenseNotValid, licensing.ActivateLicense(null, false));
            // The refusal text is expected to contain the source that was passed in.
            Assert.Equal(Code.OEMNotAuthorised, licensing.IsAValidOemPath(null, "source-1", out text));
            Assert.Contains("source-1", text);
        }

        [Fact]
        public void ActivateLicense_ConfirmationDeclined_IsCanceled_AcceptedIsRefused()
        {
            Licensing licensing = NewLicensing();
            using (var script = new DialogScript())
            {
                // The first confirmation, answered No, cancels; the second, answered Yes, goes on
                // to the refusal.
                script.Then(script.Click("No"), script.Click("Yes"));
                Assert.Equal(Code.LicenseActivationWasCanceled, licensing.ActivateLicense(null, true));
                Assert.Equal(Code.LicenseNotValid, licensing.ActivateLicense(null, true));
            }
        }

        [Fact]
        public void LicenseString_RegistryWins_ElseLicenseIniBesideOrAboveTheExecutable()
        {
            Licensing licensing = NewLicensing();
            string s;

            // Each step adds a source of higher priority and expects the result to follow it:
            // nothing gives "", then license.ini above, then beside the executable, then the
            // installed string; a file gives its path, not its content.
            licensing.GetLicenseStringFromRegistry(out s);
            Assert.Equal("", s);
            // ExeDir is Work\app\bin, so this file is one folder above the executable.
            string above = WriteFile(Path.Combine(Work, "app", "license.ini"), "not a license");
            licensing.GetLicenseStringFromRegistry(out s);
            Assert.Equal(above, s);
            string beside = WriteFile(Path.Combine(ExeDir, "license.ini"), "not a license");
            licensing.GetLicenseStringFromRegistry(out s);
            Assert.Equal(beside, s);
            InstallLicenseString("installed string");
            licensing.GetLicenseStringFromRegistry(out s);
            Assert.Equal("installed string", s);
        }

        [Fact]
        public void LicenseString_OfAnotherRegistryType_CountsAsAbsent()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Expander.ExpandTokenisedString(TokenisedStrings.STR_LIC_REGISTRY_PATH)))
            {
                // A DWORD where a string is expected, which is expected to read as no string at
                // all.
                key.SetValue("0", 7);
            }

            string s;
            NewLicensing().GetLicenseStringFromRegistry(out s);
            Assert.Equal("", s);
        }

        [Fact]
        public void TestLicenseFile_MissingOrMalformed_IsFalse()
        {
            Licensing licensing = NewLicensing();

            Assert.False(licensing.TestLicenseFile(Path.Combine(Work, "missing.ini")));
            // A file with no section and a file with a section but no signature are both expected
            // to be rejected.
            Assert.False(licensing.TestLicenseFile(WriteFile(Path.Combine(Work, "lines.ini"), "no section here\n")));
            Assert.False(licensing.TestLicenseFile(WriteFile(Path.Combine(Work, "unsigned.ini"), "[License]\nEdition=Standard\n")));
        }

        [Fact]
        public void ShowLicenseDialog_ShowsStringAndHistory_ReportsChangeOnlyWhenMade()
        {
            Licensing licensing = NewLicensing();
            Code state;
            bool changed;

            using (var script = new DialogScript())
            {
                // Types into the license combo box and confirms; the result is expected to be OK
                // with changed true, and the string is expected to be added to history.
                script.Then(script.Set("LicenseComboBox", "new license string"), script.Click("OK"));
                Assert.Equal(DialogResult.OK, licensing.ShowLicenseDialog(null, out state, out changed));
            }

            Assert.True(changed);
            Assert.Equal(Code.LicenseNotValid, state);
            Assert.Equal(new[] { "new license string" }, History(Id));
            using (var script = new DialogScript())
            {
                // The second opening only records and confirms: the combo's text followed by its
                // one history item gives "new license string | new license string", and changed is
                // expected to be false.
                script.Then(script.Record(), script.Click("OK"));
                Assert.Equal(DialogResult.OK, licensing.ShowLicenseDialog(null, out state, out changed));
                Assert.Contains("new license string | new license string", script.Seen[0]);
            }

            Assert.False(changed);
        }

        [Fact]
        public void ShowLicenseDialog_LocationChange_IsStored_WithoutLicenseChange()
        {
            Licensing licensing = NewLicensing();
            Code state;
            bool changed;

            using (var script = new DialogScript())
            {
                // Europe has to be an item of the location drop-down list, since Set picks from
                // its items.
                script.Then(script.Set("LocationComboBox", "Europe"), script.Click("OK"));
                licensing.ShowLicenseDialog(null, out state, out changed);
            }

            Assert.False(changed);
            // Changing only the location stores it without counting as a license change.
            Assert.Equal(ServerLocation.Europe, Licensing.TryReadServerLocation());
        }

        [Fact]
        public void PrivacyDisclosure_CancelAtEitherStep_IsCancel()
        {
            Licensing licensing = NewLicensing();
            using (var script = new DialogScript())
            {
                // The first call cancels at the first dialog; the second accepts it with OK and
                // cancels at the next one. Both are expected to return Cancel.
                script.Then(script.Click("Cancel"), script.Click("OK"), script.Click("Cancel"));
                Assert.Equal(DialogResult.Cancel, licensing.ShowLicensePrivacyDisclosureDialog(null));
                Assert.Equal(DialogResult.Cancel, licensing.ShowLicensePrivacyDisclosureDialog(null));
            }
        }

        [Fact]
        public void PrivacyDisclosure_RefusingService_ShowsItsErrorAndAborts()
        {
            Licensing licensing = NewLicensing();
            using (var script = new DialogScript())
            {
                // Accepts the disclosure, enters an email, confirms, then records the error box
                // that the refusing service causes and closes it.
                script.Then(script.Click("OK"), script.Set("EmailTextBox", "sam@example.invalid"), script.Click("OK"), script.Record(), script.Click("OK"));
                Assert.Equal(DialogResult.Abort, licensing.ShowLicensePrivacyDisclosureDialog(null));
                Assert.Contains("did not accept the license code request", script.Seen[0]);
            }
        }

        [Fact]
        public void TryReadServerLocation_Missing_IsUndefinedOrRegistryError()
        {
            // Passing false returns Undefined when nothing is stored; the default call is expected
            // to throw with RegistryError.
            Assert.Equal(ServerLocation.Undefined, Licensing.TryReadServerLocation(false));
            LicensingException x = Assert.Throws<LicensingException>(() => Licensing.TryReadServerLocation());
            Assert.Equal((int)Code.RegistryError, x.ErrorCode);
            StoreLocation((int)ServerLocation.NorthAmerica);
            Assert.Equal(ServerLocation.NorthAmerica, Licensing.TryReadServerLocation());
        }

        [Fact]
        public void InstalledString_SuiteApplication_DeducesLocation_MissingGivesRegistryError()
        {
            // For the default application name an installed string requires a stored location:
            // without one the check gives RegistryError, and with Europe stored it goes on to
            // LicenseNotValid.
            InstallLicenseString("installed string");

            Assert.Equal(Code.RegistryError, NewLicensing().GeneralLicenseCheck(null));
            StoreLocation((int)ServerLocation.Europe);
            Assert.Equal(Code.LicenseNotValid, NewLicensing().GeneralLicenseCheck(null));
        }

        [Fact]
        public void InstalledString_SkipsLocationForTheFreeTrialCheck()
        {
            InstallLicenseString("installed string");
            bool isFreeTrial;

            // The free trial check is expected to go on without any stored location.
            Assert.Equal(Code.LicenseNotValid, NewLicensing().FreeTrialModeCheck(null, out isFreeTrial));
        }
    }

    public class OtherApplicationLicensingTests : ClmTestBase
    {
        public OtherApplicationLicensingTests() : base("Sample Tool")
        {
        }

        [Fact]
        public void InstalledString_OtherApplication_UsesNoLocation()
        {
            InstallLicenseString("installed string");

            // Under this application name no location is stored, yet the check is expected to
            // reach LicenseNotValid rather than RegistryError.
            Assert.Equal(Code.LicenseNotValid, NewLicensing().GeneralLicenseCheck(null));
        }
    }
}
