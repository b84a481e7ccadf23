/// <summary>
/// Opaque 36-byte block marked overflow-prone; its int names four bytes, leaving 32 unnamed.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=36)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct _s__RTTIBaseClassDescriptor2
{
    private int data;
}
