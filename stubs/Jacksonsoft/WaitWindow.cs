// Stand-in for the third-party Jacksonsoft WaitWindow.
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Jacksonsoft
{
    public class WaitWindow
    {
        private readonly Form box;
        private bool closed;

        private WaitWindow(string message)
        {
            box = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(260, 70)
            };
            box.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            box.FormClosing += (s, e) => e.Cancel = !closed;
        }

        public static object Show(EventHandler<WaitWindowEventArgs> worker, string message)
        {
            WaitWindow window = new WaitWindow(message);
            WaitWindowEventArgs args = new WaitWindowEventArgs(window);
            Exception error = null;
            window.box.Load += (s, e) => ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    worker(window, args);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                window.Cancel();
            });
            window.box.ShowDialog();
            window.box.Dispose();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return args.Result;
        }

        public void Cancel()
        {
            lock (box)
            {
                if (closed)
                    return;
                closed = true;
                // Setting the result also ends a wait box whose modal loop is under a later one.
                box.BeginInvoke((Action)(() => box.DialogResult = DialogResult.OK));
            }
        }
    }

    public class WaitWindowEventArgs : EventArgs
    {
        public WaitWindowEventArgs(WaitWindow window)
        {
            Window = window;
        }

        public WaitWindow Window { get; }

        public object Result { get; set; }
    }
}
