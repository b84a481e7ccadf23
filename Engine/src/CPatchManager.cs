/// <summary>
/// Opaque 128-byte native block; 120 bytes lie past the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=128)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CPatchManager
{
    private long data;
}
