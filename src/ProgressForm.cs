using Ixriren.HumanResources.GotoPayroll.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll
{
    /// <summary>
    /// Modal progress window. The work runs on the UI thread while the window is shown, and the
    /// call returns only when the work is done; the work's exception is thrown to the caller.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly Label lblMessage;
        private readonly ProgressBar progressBar;
        private Exception error;
        internal Action Cancel;

        private ProgressForm(string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 110);
            BackgroundImage = Resources.loader_bg;
            BackgroundImageLayout = ImageLayout.Stretch;
            lblMessage = new Label { Text = caption, Location = new Point(12, 12), Size = new Size(396, 20), BackColor = Color.Transparent };
            progressBar = new ProgressBar { Location = new Point(12, 40), Size = new Size(396, 20) };
            var cancel = new Button { Text = "Cancelar", Location = new Point(333, 72) };
            cancel.Click += (s, e) => { cancel.Enabled = false; Cancel?.Invoke(); };
            Controls.AddRange(new Control[] { lblMessage, progressBar, cancel });
        }

        /// <summary>
        /// Safe from any thread; a string UserState replaces the message.
        /// </summary>
        internal void Report(object sender, ProgressChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke((ProgressChangedEventHandler)Report, sender, e);
                return;
            }

            progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            if (e.UserState is string message && !string.IsNullOrWhiteSpace(message))
                lblMessage.Text = message;
        }

        private void Run(IWin32Window owner, Func<Task> work)
        {
            Shown += async (s, e) =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Close();
            };
            ShowDialog(owner);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void Execute(Action<ProgressChangedEventHandler, CancelEventArgs> work, IWin32Window owner, string caption)
        {
            var cancelArgs = new CancelEventArgs();
            using (var form = new ProgressForm(caption))
            {
                form.Cancel = () => cancelArgs.Cancel = true;
                // The work holds the UI thread, so each report lets the window paint and the
                // Cancel button be pressed.
                form.Run(owner, () =>
                {
                    work((s, e) => { form.Report(s, e); Application.DoEvents(); }, cancelArgs);
                    return Task.CompletedTask;
                });
            }
        }

        public static void ExecuteAsync(Func<ProgressChangedEventHandler, CancellationTokenSource, Task> work, IWin32Window owner, string caption)
        {
            using (var cancellation = new CancellationTokenSource())
            using (var form = new ProgressForm(caption))
            {
                form.Cancel = cancellation.Cancel;
                form.Run(owner, () => work(form.Report, cancellation));
            }
        }
    }
}
