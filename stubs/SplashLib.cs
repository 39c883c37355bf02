// Stand-in for SplashLib, the splash-screen library of the original program (not available here).
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SplashLib
{
    /// <summary>
    /// A borderless window showing an image while the program starts, on a thread of its own.
    /// </summary>
    public class SplashWindow
    {
        private static readonly SplashWindow current = new SplashWindow();

        private volatile bool hideRequested;
        private volatile Form activateAfter;
        private DateTime shownAt;
        private Thread thread;

        /// <summary>
        /// The one splash window of the process.
        /// </summary>
        public static SplashWindow Current
        {
            get { return current; }
        }

        /// <summary>
        /// Image shown; the window takes its size.
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Whether the window casts a drop shadow.
        /// </summary>
        public bool ShowShadow { get; set; }

        /// <summary>
        /// Milliseconds the window stays up at least, however early Hide is called.
        /// </summary>
        public int MinimumDuration { get; set; }

        /// <summary>
        /// Shows the image centred on the screen.
        /// </summary>
        public void Show()
        {
            if (thread != null || Image == null)
            {
                return;
            }
            shownAt = DateTime.Now;
            thread = new Thread(run);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Closes the window once it has been up for MinimumDuration, then activates the given
        /// form, if any. Does nothing when the window was never shown.
        /// </summary>
        public void Hide(Form activateAfter)
        {
            this.activateAfter = activateAfter;
            hideRequested = true;
        }

        private void run()
        {
            SplashForm form = new SplashForm(ShowShadow);
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ShowInTaskbar = false;
            form.TopMost = true;
            form.ClientSize = Image.Size;
            form.BackgroundImage = Image;

            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                if (hideRequested && (DateTime.Now - shownAt).TotalMilliseconds >= MinimumDuration)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            form.Dispose();

            Form next = activateAfter;
            if (next != null)
            {
                next.BeginInvoke(new MethodInvoker(next.Activate));
            }
        }

        private class SplashForm : Form
        {
            private const int CS_DROPSHADOW = 0x00020000;
            private readonly bool shadow;

            public SplashForm(bool shadow)
            {
                this.shadow = shadow;
            }

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    if (shadow)
                    {
                        cp.ClassStyle |= CS_DROPSHADOW;
                    }
                    return cp;
                }
            }
        }
    }
}
