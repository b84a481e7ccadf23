/// <summary>
/// Opaque 100-byte block; its int names four bytes, leaving 96 unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=100)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct OpaqueStruct100
{
    private int data;
}
