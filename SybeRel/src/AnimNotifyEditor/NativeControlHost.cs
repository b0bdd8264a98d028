/*
 * Embeds an already-created native window in the WPF visual tree. The constructor stores the
 * handle. When WPF builds the host, BuildWindowCore moves that window under the parent WPF
 * supplies. When the host is torn down, DestroyWindowCore destroys the window, so the host owns
 * its lifetime.
 */
using System;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Interop;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class NativeControlHost : HwndHost
    {
        private IntPtr HwndHost;
        private int HostWidth;
        private int HostHeight;

        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);

        public NativeControlHost(double width, double height, IntPtr hwndHost)
        {
            // The casts truncate, so a width of 99.7 is stored as 99.
            HostWidth = (int)width;
            HostHeight = (int)height;
            HwndHost = hwndHost;
        }

        protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            // Reparent the HWND and return it.
            SetParent(HwndHost, hwndParent.Handle);

            // Return a new HandleRef object.
            return new HandleRef(this, HwndHost);
        }

        protected override System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            // Leaving every message unhandled passes each one on to default processing.
            handled = false;
            return IntPtr.Zero;
        }

        protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd)
        {
            NativeControlHost.DestroyWindow(hwnd.Handle);
        }
    }
}
