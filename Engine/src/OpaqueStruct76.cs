/// <summary>
/// Opaque 76-byte block; its int names four bytes, leaving 72 unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=76)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct OpaqueStruct76
{
    private int data;
}
