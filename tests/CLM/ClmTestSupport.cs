/*
 * Gives the licensing tests a shared setup and a way to answer dialogs. ClmTestBase clears the
 * current user's licensing registry tree and makes a per-instance temp folder with an app\bin
 * executable folder and a random application id. It builds Licensing objects that it disposes
 * later, and writes license strings, locations and files where the code under test looks for them.
 * DialogScript runs a WinForms timer that applies queued steps to the topmost visible form. A step
 * stays queued until it returns true, so a test plans its answers before calling the code that
 * opens modal dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Valnenix.CLM;
using Valnenix.CLM.SharedTypes.PowerControlsAgents;
using Valnenix.CLM.Tokeniser;

namespace Valnenix.Tests.CLM
{
    /// <summary>
    /// Starts each licensing test from an empty licensing registry and a fresh application folder,
    /// with no license installed.
    /// </summary>
    public abstract class ClmTestBase : IDisposable
    {
        internal const string AppName = "Valnenix Test App";
        /// <summary>
        /// Unique per test instance, because xUnit builds a new instance for each test; Dispose
        /// deletes the whole tree.
        /// </summary>
        internal readonly string Work = Path.Combine(Path.GetTempPath(), "clm-test-" + Guid.NewGuid().ToString("N"));
        internal readonly string ExeDir;
        internal readonly ClientIdentifier Id;
        /// <summary>
        /// The Exchange agent's entry; the same dictionary goes both to Licensing and to its
        /// AgentNameProvider.
        /// </summary>
        internal readonly EncryptionDictionary Encryption = new EncryptionDictionary { { PowerControlsAgent.Exchange, "EXA" } };
        /// <summary>
        /// Every Licensing built by NewLicensing, kept so that Dispose can release it.
        /// </summary>
        readonly List<IDisposable> owned = new List<IDisposable>();

        protected ClmTestBase() : this(AppName)
        {
        }

        protected ClmTestBase(string appName)
        {
            // Removes the tree for the expanded %COMPANY% token together with its subkeys, so no
            // installed string, history or location survives from an earlier test; false makes a
            // missing tree no error.
            using (RegistryKey software = Registry.CurrentUser.CreateSubKey("Software"))
            {
                software.DeleteSubKeyTree(Expander.ExpandTokenisedString("%COMPANY%"), false);
            }

            ExeDir = Path.Combine(Work, "app", "bin");
            Directory.CreateDirectory(ExeDir);
            // A fresh application id per instance keeps history entries, which are keyed by it,
            // apart between tests.
            Id = new ClientIdentifier(appName, "1.0", new Valnenix.CLM.ApplicationId(Guid.NewGuid()));
        }

        internal Licensing NewLicensing()
        {
            var licensing = new Licensing(Id, new OasConnectInfo(), ExeDir, Encryption, new EnforcementDictionary(),
                new AgentNameProvider(Encryption), new RegistryRootPathProvider());
            // Tracked so it is disposed at the end even when a test fails before it disposes it
            // itself.
            owned.Add(licensing);
            return licensing;
        }

        internal static void InstallLicenseString(string licenseString)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Expander.ExpandTokenisedString(TokenisedStrings.STR_LIC_REGISTRY_PATH)))
            {
                key.SetValue("0", licenseString);
            }
        }

        internal static void StoreLocation(int location)
        {
            // SetValue stores an int as a DWORD; tests pass ServerLocation values cast to int.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_ROOT_PATH)))
            {
                key.SetValue(Expander.ExpandTokenisedString(TokenisedStrings.STR_REGISTRY_LOCATION_KEY_NAME), location);
            }
        }

        internal string WriteFile(string path, string text)
        {
            // Creates any missing parent folders, so a test can place license.ini at any depth
            // under Work.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // Disposes every tracked Licensing first, then deletes Work with all its contents.
            owned.ForEach(o => o.Dispose());
            Directory.Delete(Work, true);
        }
    }

    /// <summary>
    /// Answers the dialogs that the code under test opens: a timer applies the planned steps,
    /// one at a time, to the topmost open window, and records the windows it saw.
    /// </summary>
    sealed class DialogScript : IDisposable
    {
        /// <summary>
        /// Each step gets the topmost form and returns true once it has acted; false leaves it at
        /// the head to retry on the next tick, so Click("OK") waits until a form with a visible OK
        /// button is on top.
        /// </summary>
        readonly Queue<Func<Form, bool>> steps = new Queue<Func<Form, bool>>();
        /// <summary>
        /// The Forms timer ticks through the message loop, so ticks also run inside the loop of a
        /// modal dialog opened by the code under test, once every 100 ms.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 100 };

        public DialogScript()
        {
            timer.Tick += (s, e) =>
            {
                // OpenForms keeps forms in the order they opened, so the last visible one is the
                // most recent dialog.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                // At most one step runs per tick, so the next step is tried at least one interval
                // later, after the following dialog has had that time to open.
                if (top != null && steps.Count > 0 && steps.Peek()(top))
                {
                    steps.Dequeue();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Filled by Record steps in the order they ran; tests index it, for example Seen[1] for
        /// the second recorded window.
        /// </summary>
        public readonly List<string> Seen = new List<string>();

        /// <summary>
        /// Plans steps, applied in order
        /// </summary>
        public void Then(params Func<Form, bool>[] planned)
        {
            // Appends after any steps still queued.
            Array.ForEach(planned, steps.Enqueue);
        }

        public Func<Form, bool> Click(string text)
        {
            return form =>
            {
                // Ampersands are removed first, so a caption with a mnemonic such as &Retry
                // matches "Retry"; the first visible match in depth-first order wins.
                Button button = All(form).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == text);
                button?.PerformClick();
                return button != null;
            };
        }

        public Func<Form, bool> Set(string name, string text)
        {
            return form =>
            {
                Control control = All(form).FirstOrDefault(c => c.Name == name);
                // A drop-down list takes only one of its items, so the text is matched against
                // them; First throws when no item has that text.
                if (control is ComboBox box && box.DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == text);
                }
                else if (control != null)
                {
                    // Every other control, including an editable combo box, takes the text
                    // directly.
                    control.Text = text;
                }

                return control != null;
            };
        }

        /// <summary>
        /// Records the window's title and the texts and items of its controls
        /// </summary>
        public Func<Form, bool> Record()
        {
            return form =>
            {
                // Mono's message box draws its text itself and keeps it in a field.
                var message = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // Produces the title, the message-box text when the form type has that field, then
                // each control's text followed by any combo box items, joined by " | "; a combo
                // whose text equals its one item reads "x | x".
                Seen.Add(form.Text + ": " + message?.GetValue(form) + string.Join(" | ", All(form).SelectMany(c =>
                    new[] { c.Text }.Concat(c is ComboBox box ? box.Items.Cast<object>().Select(i => i.ToString()) : new string[0]))));
                // Recording always succeeds, so it never holds up the steps after it.
                return true;
            };
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Flattens the control tree depth-first, with each control listed before its
            // descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
