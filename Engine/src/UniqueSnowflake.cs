/// <summary>
/// Opaque 16-byte native block; only the first eight bytes are named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct UniqueSnowflake
{
    private long data;
}
