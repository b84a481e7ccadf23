/// <summary>
/// Opaque 12-byte block; its int names four bytes, leaving eight unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=12)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct OpaqueStruct12
{
    private int data;
}
