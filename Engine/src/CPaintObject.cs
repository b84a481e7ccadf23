/// <summary>
/// Opaque 104-byte block marked as holding an overflow-prone array; one long is named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=104)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CPaintObject
{
    private long data;
}
