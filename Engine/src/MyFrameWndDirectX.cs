/// <summary>
/// Opaque 664-byte block marked as holding an unmanaged array that may overflow.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=664)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct MyFrameWndDirectX
{
    private long data;
}
