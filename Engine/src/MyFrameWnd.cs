/// <summary>
/// Opaque 248-byte native block, 16 bytes larger than CWnd.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=248)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct MyFrameWnd
{
    private long data;
}
