/*
 * Contract for a module's widget: visibility, building into a top view, a default size for given
 * DPI values, and resize permissions.
 */
using System.Windows;

public interface ILegacyGuiModule
{
    /// <summary>
    /// U1 marshals the result as a one-byte bool for native callers.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    bool IsVisable();

    /// <summary>
    /// Takes raw native pointers, so callers need an unsafe context.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    unsafe bool BuildWidget(ITopView* topView, std.at* new_objects);
    Size GetDefaultSize(double dpiX, double dpiY);
    void CalcResizeability(ref bool retCanResizeX, ref bool retCanResizeY);
    void OnLegacyChildResized();
}
