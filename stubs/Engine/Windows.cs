// Stand-in of the native host's windows (not the host's code): the opaque wx and Win32 window
// types, and the Win32 calls the plug-in makes on window handles. The host keeps a record per
// handle (parent, position, size, shown, enabled), so what the plug-in tells a window can be
// read back; a handle it has no record of gets one on first use. The editors' own host windows
// and panels (WxNT...HostWindow) are laid out by their areas' files.
using System;
using System.Collections.Generic;

internal struct HWND__
{
}

internal struct wxWindow
{
}

internal struct wxPanel
{
}

internal struct WxNTHostPanel
{
}

/// <summary>What the host knows of one window handle.</summary>
internal class WindowRecord
{
    public IntPtr Parent;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public bool Shown;
    public bool Enabled = true;
}

internal static unsafe partial class Engine
{
    private static readonly Dictionary<IntPtr, WindowRecord> s_windows = new Dictionary<IntPtr, WindowRecord>();

    /// <summary>A new native window handle, a child of parent (or a top-level window for null).</summary>
    public static HWND__* CreateWindowHandle(HWND__* parent, int x, int y, int width, int height)
    {
        var handle = (HWND__*)Module1.@new(1u);
        WindowRecord record = GetWindow(handle);
        record.Parent = (IntPtr)parent;
        record.X = x;
        record.Y = y;
        record.Width = width;
        record.Height = height;
        return handle;
    }

    public static WindowRecord GetWindow(void* handle)
    {
        lock (s_windows)
        {
            WindowRecord record;
            if (!s_windows.TryGetValue((IntPtr)handle, out record))
            {
                record = new WindowRecord();
                s_windows.Add((IntPtr)handle, record);
            }
            return record;
        }
    }
}

/// <summary>The Win32 window placement call, as the editors' host windows make it.</summary>
internal static unsafe class WindowsFunctions
{
    public const uint SWP_NOMOVE = 0x2;
    public const uint SWP_NOZORDER = 0x4;

    public static int SetWindowPos(void* hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
        WindowRecord window = Engine.GetWindow(hWnd);
        if ((flags & SWP_NOMOVE) == 0)
        {
            window.X = x;
            window.Y = y;
        }
        window.Width = cx;
        window.Height = cy;
        return 1;
    }
}

unsafe internal partial class Module1
{
    internal static unsafe int SetWindowPos(HWND__* hWnd, HWND__* hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
        return WindowsFunctions.SetWindowPos(hWnd, (IntPtr)hWndInsertAfter, x, y, cx, cy, flags);
    }

    /// <summary>Win32 ShowWindow: 0 hides, any other command shows. Returns whether it was shown.</summary>
    internal static unsafe int ShowWindow(HWND__* hWnd, int nCmdShow)
    {
        WindowRecord window = Engine.GetWindow(hWnd);
        bool wasShown = window.Shown;
        window.Shown = nCmdShow != 0;
        return wasShown ? 1 : 0;
    }

    /// <summary>Win32 EnableWindow. Returns nonzero when the window was disabled before.</summary>
    internal static unsafe int EnableWindow(HWND__* hWnd, int bEnable)
    {
        WindowRecord window = Engine.GetWindow(hWnd);
        bool wasDisabled = !window.Enabled;
        window.Enabled = bEnable != 0;
        return wasDisabled ? 1 : 0;
    }
}
