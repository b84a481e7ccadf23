/// <summary>
/// Opaque 112-byte native block; 104 bytes follow the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=112)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CArchive
{
    private long data;
}
