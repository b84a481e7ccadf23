/// <summary>
/// Opaque 64-byte block marked overflow-prone; its short names two bytes, leaving 62 unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=64)]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct _IMAGE_DOS_HEADER
{
    private short data;
}
