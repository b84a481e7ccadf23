/// <summary>
/// Opaque 8-byte block whose single long fills it exactly.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct OpaqueStruct8
{
    private long data;
}
