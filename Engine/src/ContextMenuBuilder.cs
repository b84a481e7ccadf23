/// <summary>
/// Public opaque 56-byte native block; 48 bytes follow the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=56)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct ContextMenuBuilder
{
    private long data;
}
