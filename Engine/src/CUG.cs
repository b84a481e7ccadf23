/// <summary>
/// Public opaque 400-byte block, marked as holding an unmanaged array that may overflow.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=400)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
public struct CUG
{
    private long data;
}
