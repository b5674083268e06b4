using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ClmExample
{
    /// <summary>
    /// Answers the dialogs that the licensing code opens: a timer applies the planned steps, one
    /// at a time, to the topmost open window.
    /// </summary>
    class DialogDriver
    {
        readonly Queue<Func<Form, bool>> steps = new Queue<Func<Form, bool>>();
        readonly Timer timer = new Timer { Interval = 300 };

        public DialogDriver()
        {
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top != null && steps.Count > 0 && steps.Peek()(top))
                {
                    steps.Dequeue();
                }
            };
            timer.Start();
        }

        public int Pending { get { return steps.Count; } }

        public void Then(params Func<Form, bool>[] planned)
        {
            foreach (var step in planned)
            {
                steps.Enqueue(step);
            }
        }

        public bool Click(Form form, string text)
        {
            Button button = All(form).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == text);
            if (button == null)
            {
                return false;
            }

            Console.WriteLine("  [clicks " + text + " on '" + form.Text + "']");
            button.PerformClick();
            return true;
        }

        public bool SetText(Form form, string name, string text)
        {
            Control control = All(form).FirstOrDefault(c => c.Name == name);
            if (control != null)
            {
                control.Text = text;
            }

            return control != null;
        }

        public bool Select(Form form, string name, string item)
        {
            ComboBox box = All(form).OfType<ComboBox>().FirstOrDefault(c => c.Name == name);
            if (box == null)
            {
                return false;
            }

            box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == item);
            return true;
        }

        public bool Report(Form form)
        {
            Console.WriteLine("  [window '" + form.Text + "']");
            // Mono's message box draws its text itself; it keeps it in a field.
            var messageField = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (messageField != null)
            {
                Console.WriteLine("    message: " + messageField.GetValue(form));
            }

            foreach (Control c in All(form).Where(c => c is Label || c is TextBox || c is ComboBox))
            {
                if (!string.IsNullOrEmpty(c.Text))
                {
                    Console.WriteLine("    " + (string.IsNullOrEmpty(c.Name) ? c.GetType().Name : c.Name) + ": " + c.Text.Replace("\r", "").Replace("\n", " / "));
                }

                ComboBox box = c as ComboBox;
                if (box != null && box.Items.Count > 0 && box.DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    Console.WriteLine("    " + c.Name + " items: " + string.Join(" | ", box.Items.Cast<object>()));
                }
            }

            return true;
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in All(c))
                {
                    yield return inner;
                }
            }
        }
    }
}
