/// <summary>
/// Opaque 144-byte block marked overflow-prone; 136 bytes sit past the one named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=144)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CZenraVoViewBase
{
    private long data;
}
