/// <summary>
/// Opaque 16-byte native block, two longs wide, with one named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct _EXCEPTION_POINTERS
{
    private long data;
}
