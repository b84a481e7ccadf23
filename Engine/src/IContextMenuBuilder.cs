/// <summary>
/// Public opaque 8-byte block, exactly filled by its single long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct IContextMenuBuilder
{
    private long data;
}
