// Stand-in of the in-house framework NinjaGUI: opens a window on its own STA thread, which runs
// the window's own dispatcher until the window closes.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace JalraRia.NinjaGUI.Windows
{
    public class AsyncWindowLauncher
    {
        private readonly double x;
        private readonly double y;
        private readonly double width;
        private readonly double height;

        public AsyncWindowLauncher(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Set by CreateWindow, on the window's thread.
        /// </summary>
        public Window Window { get; protected set; }

        /// <summary>
        /// Runs on the window's thread. A derived class calls it first, then sets Window.
        /// </summary>
        protected virtual void CreateWindow()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
        }

        /// <summary>
        /// Starts the window's thread and returns once the window is shown.
        /// </summary>
        public void Launch()
        {
            using (var shown = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        CreateWindow();
                        Window.Left = x;
                        Window.Top = y;
                        Window.Width = width;
                        Window.Height = height;
                        Window.Closed += (sender, args) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                        Window.Show();
                    }
                    finally
                    {
                        shown.Set();
                    }
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                shown.WaitOne();
            }
        }

        /// <summary>
        /// Closes the window on its own thread, which then ends.
        /// </summary>
        public void Close()
        {
            Window window = Window;
            if (window != null)
            {
                window.Dispatcher.Invoke(new Action(window.Close));
            }
        }
    }
}
