/// <summary>
/// Opaque 232-byte native block, the same size as CWnd.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=232)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct IFrameWnd
{
    private long data;
}
