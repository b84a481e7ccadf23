/// <summary>
/// Opaque 48-byte native block; 40 bytes follow the single named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=48)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CRuntimeClass
{
    private long data;
}
