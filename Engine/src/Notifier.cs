/// <summary>
/// Public opaque 32-byte native block with one named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=32)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct Notifier
{
    private long data;
}
