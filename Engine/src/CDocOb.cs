/// <summary>
/// Public opaque 112-byte native block with one named long field.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=112)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct CDocOb
{
    private long data;
}
