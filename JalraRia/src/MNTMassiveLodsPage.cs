/*
 * Hosts the massive LODs manager's WPF view inside a native editor page. InitMassiveLodsPage
 * builds the manager, view model and control, and sets the view model as the control's
 * DataContext. It then wraps the control in an interop window under the given parent handle, lays
 * it out and shows it. Refresh, RefreshAll, SetFocus and Resize act on these objects afterwards,
 * so they expect initialization to have run, though the two refresh methods tolerate a missing
 * view model.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.VisualC;

using JalraRia.SybeRel.MassiveLods.Model;
using JalraRia.SybeRel.MassiveLods.View;
using JalraRia.SybeRel.MassiveLods.ViewModel;
using System.Windows.Controls.Primitives;
using JalraRia.QuariTo.MassiveLods;

class MNTMassiveLodsPage : MWPFWindowWrapper
{
    public unsafe MNTMassiveLodsPage(NTMassiveLodsPage* InNativeLodsPagePtr)
    {
        // Only the pointer is stored; no window exists until InitMassiveLodsPage runs.
        NativeLodsPagePtr = InNativeLodsPagePtr;
    }

    void SpawnNewControlWindow()
    {
    }

    public unsafe UInt32 InitMassiveLodsPage(WxNTMassiveLodsPageHost* InParentHost,
                                             HWND__* InParentWindowHandle)
    {
        ParentHost = InParentHost;

        MassiveLodsManager = new Manager();
        MassiveLodsControlVM = new MainControlViewModel(MassiveLodsManager);
        MassiveLodsControl = new MainControl();
        // The DataContext is set before the interop window is created, so the control's bindings
        // already resolve against the view model.
        MassiveLodsControl.DataContext = MassiveLodsControlVM;

        InteropWindow.reset(Module1.CreateWPFInteropWindow(InParentWindowHandle, MassiveLodsControl,
                                              "Massive LODs Manager", 0, 0, 1, 1, 1342177280, 0, 0, false, false));

        FinalizeLayout(false);

        Module1.ShowWindow(GetWindowHandle(), 5);

        // Returns 1 on every path.
        return (1);
    }

    void FindActors()
    {
    }

    public void Refresh()
    {
        MassiveLodsControlVM?.Refresh();
    }

    public void RefreshAll()
    {
        MassiveLodsControlVM?.RefreshAll();
    }

    public void SetFocus()
    {
        // Focus is skipped while no interop window exists.
        if (InteropWindow.get() != null) {
            MassiveLodsControl.Focus();
        }
    }

    public unsafe void Resize(HWND__* hWndParent, Int32 x, Int32 y, Int32 Width, Int32 Height)
    {
        System.IntPtr WindowHandle = InteropWindow.get().Handle;
        // Only the size changes: SWP_NOMOVE and SWP_NOZORDER keep the position and stacking order,
        // and x, y and hWndParent go unused.
        Module1.SetWindowPos((HWND__*) WindowHandle.ToPointer(), null, 0, 0, Width, Height, WindowsFunctions.SWP_NOMOVE | WindowsFunctions.SWP_NOZORDER);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean memberAlreadyDisposed)
    {
        // Both branches pass the flag unchanged to the base class.
        if (memberAlreadyDisposed) {
            base.Dispose(true);
        }
        else {
            base.Dispose(false);
        }
    }

    private unsafe WxNTMassiveLodsPageHost* ParentHost;
    private unsafe NTMassiveLodsPage* NativeLodsPagePtr;

    private Manager MassiveLodsManager;
    private MainControl MassiveLodsControl;
    private MainControlViewModel MassiveLodsControlVM;
}
