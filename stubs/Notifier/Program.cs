// Stand-in for the toast notifier program that FlipController launches after a live flip, which
// is not in this repo. It shows the mode it was given, notebook or tablet, in a small window that
// closes itself after a few seconds.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Notifier
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";

            Form form = new Form();
            form.Text = "FlipController";
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.Size = new Size(260, 100);
            form.TopMost = true;
            form.Controls.Add(new Label { Text = mode + " mode", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 16) });

            Timer timer = new Timer { Interval = 3000 };
            timer.Tick += (sender, e) => form.Close();
            timer.Start();

            Application.Run(form);
        }
    }
}
