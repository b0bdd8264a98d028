// Stand-in of the native host's WPF interop window (not the host's code): MWPFWindowWrapper, the
// base of the host's pages that show a WPF control in a child window of a native window, and
// Module1.CreateWPFInteropWindow, which makes that window: an HwndSource with the given parent,
// title, place, size and styles, showing the control. msclr.auto_gcroot is the C++/CLI library's
// holder of one managed object. This needs WPF, so it runs on Windows only.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace msclr
{
    /// <summary>Holds one object; reset disposes the one held before.</summary>
    internal class auto_gcroot<T> where T : class
    {
        private T m_ptr;

        public T get()
        {
            return m_ptr;
        }

        public void reset(T ptr)
        {
            if (m_ptr != ptr)
            {
                (m_ptr as IDisposable)?.Dispose();
                m_ptr = ptr;
            }
        }
    }
}

internal class MWPFWindowWrapper : IDisposable
{
    protected readonly msclr.auto_gcroot<HwndSource> InteropWindow = new msclr.auto_gcroot<HwndSource>();

    /// <summary>
    /// Lays the control out in the window; with bSizeToContent the window takes the control's size.
    /// </summary>
    public void FinalizeLayout(bool bSizeToContent)
    {
        HwndSource window = InteropWindow.get();
        if (bSizeToContent)
        {
            window.SizeToContent = SizeToContent.WidthAndHeight;
        }
        (window.RootVisual as UIElement)?.UpdateLayout();
    }

    public unsafe HWND__* GetWindowHandle()
    {
        return (HWND__*)InteropWindow.get().Handle;
    }

    public Visual GetRootVisual()
    {
        return InteropWindow.get().RootVisual;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            InteropWindow.reset(null);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

unsafe internal partial class Module1
{
    internal static HwndSource CreateWPFInteropWindow(HWND__* parentWindow, Visual content, string title, int x, int y, int width, int height,
                                                      int windowStyle, int extendedWindowStyle, int windowClassStyle, bool usesPerPixelOpacity, bool adjustSizingForNonClientArea)
    {
        var parameters = new HwndSourceParameters(title, width, height);
        parameters.ParentWindow = (IntPtr)parentWindow;
        parameters.PositionX = x;
        parameters.PositionY = y;
        parameters.WindowStyle = windowStyle;
        parameters.ExtendedWindowStyle = extendedWindowStyle;
        parameters.WindowClassStyle = windowClassStyle;
        parameters.UsesPerPixelOpacity = usesPerPixelOpacity;
        parameters.AdjustSizingForNonClientArea = adjustSizingForNonClientArea;
        var window = new HwndSource(parameters);
        window.RootVisual = content;
        return window;
    }
}
