using System;
using System.Threading;
using System.Windows;

namespace GalroMex
{
    /// <summary>
    /// Keeps one running copy of the assistant.
    /// </summary>
    public static class WpfSingleInstance
    {
        /// <summary>
        /// Named event of the first copy; kept for the life of the process.
        /// </summary>
        private static EventWaitHandle instanceEvent;

        /// <summary>
        /// True for the first copy, which from then on brings its main window forward whenever a
        /// later copy starts. A later copy signals the first one and gets false.
        /// </summary>
        public static bool Make(string appId, Application app)
        {
            bool createdNew;
            EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, appId, out createdNew);
            if (!createdNew)
            {
                handle.Set();
                handle.Close();
                return false;
            }

            instanceEvent = handle;
            ThreadPool.RegisterWaitForSingleObject(instanceEvent, delegate
            {
                app.Dispatcher.BeginInvoke(new Action(delegate
                {
                    Window main = app.MainWindow;
                    if (main != null)
                    {
                        if (main.WindowState == WindowState.Minimized)
                        {
                            main.WindowState = WindowState.Normal;
                        }
                        main.Show();
                        main.Activate();
                    }
                }));
            }, null, Timeout.Infinite, false);
            return true;
        }
    }
}
