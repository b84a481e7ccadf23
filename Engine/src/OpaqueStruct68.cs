/// <summary>
/// Opaque 68-byte block; its int names four bytes, leaving 64 unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=68)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct OpaqueStruct68
{
    private int data;
}
