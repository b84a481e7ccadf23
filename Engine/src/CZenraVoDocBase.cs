/// <summary>
/// Opaque 472-byte block marked overflow-prone; only its first eight bytes are named, as a long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=472)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CZenraVoDocBase
{
    private long data;
}
