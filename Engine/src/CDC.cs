/// <summary>
/// Opaque 32-byte native block; three unnamed words sit past the long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=32)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CDC
{
    private long data;
}
