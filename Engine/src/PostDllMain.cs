/// <summary>
/// Opaque 16-byte native block; the long covers the first half.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct PostDllMain
{
    private long data;
}
