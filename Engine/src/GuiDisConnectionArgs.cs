/// <summary>
/// Opaque 40-byte block; unlike GuiConnectionArgs, it is marked as holding an overflow-prone
/// unmanaged array.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct GuiDisConnectionArgs
{
    private long data;
}
