/// <summary>
/// Opaque 392-byte block marked as holding an unmanaged array that may overflow.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=392)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CZenraVoView
{
    private long data;
}
