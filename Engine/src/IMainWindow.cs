/*
 * Window operations the engine calls on a WPF main window. They add and front views by native
 * handle, build canvases and controls from view models, and update the undo and redo menus. The
 * window also exposes its own native handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

public interface IMainWindow
{
    /// <summary>
    /// The four edges come in t, l, b, r order, so callers must match that sequence rather than
    /// left-top-right-bottom.
    /// </summary>
    void AddView(IntPtr frameWindow, int t, int l, int b, int r);

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    bool ViewToFront(int objectHandle, int view_flag);

    void CloseAllViews();
    int closeExcessWindows();
    /// <summary>
    /// source is passed by ref so the method can hand back an HwndSource alongside the returned
    /// Canvas.
    /// </summary>
    Canvas CreateDragCanvas(ContainerViewModel svm, IntPtr viewHandle, IntPtr frameHandle, ref HwndSource source);
    StackPanel CreateModule(CugViewModel datacontext);
    UserControl CreateStructureGroup(CugViewModel datacontext);
    UserControl CreateJunction(CugViewModel datacontext);
    FrameworkElement CreatePlug(SynthEditCli.PlugViewModel pvm, int docObHandle, int plugIdx);

    /// <summary>
    /// Both flags marshal as one-byte bools and travel with their matching description strings.
    /// </summary>
    void UpdateUndoMenus([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool p_CanUndo,
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool p_CanRedo,
        String undo_description, String redo_description);

    void ActivateFrame(System.Windows.FrameworkElement WpfObject_);
    void ShowProperties(CugViewModel datacontext);
    int GetApproximateModuleFillColor();
    IntPtr MainWindowHandle();
}
