/*
 * Lets a test run code that opens blocking windows and collect what they showed. A background
 * thread polls the open forms every 50 ms. It records one line for each visible form and closes
 * that form through Invoke. It stops once the action has returned. Message boxes are read from
 * their private msgbox_text field, and other forms go through Describe, which reads them as backup
 * windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DatabaseBackup.Tests
{
    /// <summary>
    /// Runs an action while another thread closes every message box and backup window it shows
    /// (MessageBox.Show blocks under Mono until closed), and gives what they showed.
    /// </summary>
    internal static class MessageBoxes
    {
        public static List<string> Run(Action action)
        {
            // Written only by the closer thread and read only after Join, so the caller sees every
            // line that was added.
            var shown = new List<string>();
            bool done = false;
            var closer = new Thread(() =>
            {
                // Read with Volatile so the loop sees the flag that the finally block sets on the
                // calling thread.
                while (!Volatile.Read(ref done))
                {
                    // ToArray takes a snapshot, because closing a form changes
                    // Application.OpenForms while it is being enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form.Visible && !form.IsDisposed)
                        {
                            form.Invoke(new Action(() =>
                            {
                                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                shown.Add(form.Text + ": " + (text != null ? text.GetValue(form) : Describe(form)));
                                form.Close();
                            }));
                        }
                    }

                    Thread.Sleep(50);
                }
            });
            closer.Start();
            try
            {
                action();
            }
            finally
            {
                // Runs even when the action throws, so the closer never outlives the call.
                Volatile.Write(ref done, true);
                closer.Join();
            }

            return shown;
        }

        private static string Describe(Form form)
        {
            var backup = (Syncfusion.Server.Base.Database.Backup.DatabaseBackup)form;
            // Joins the title, content, first button and note texts with " | ", and writes "no
            // note" when the note label has been removed from the form's controls.
            return backup.Title.Text + " | " + backup.Content.Text + " | " + backup.Button1.Text + " | " +
                   (backup.Controls.Contains(backup.NoteLabel) ? backup.NoteLabel.Text : "no note");
        }
    }
}
