/// <summary>
/// Opaque 16-byte block marked overflow-prone; its int names four of the sixteen bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct _GUID
{
    private int data;
}
