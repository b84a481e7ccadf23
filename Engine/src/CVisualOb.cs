/// <summary>
/// Opaque 88-byte block marked overflow-prone; CWndOb reserves the same 88 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=88)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CVisualOb
{
    private long data;
}
