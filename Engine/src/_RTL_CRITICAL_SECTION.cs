/// <summary>
/// Opaque 40-byte native block; 32 bytes follow the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct _RTL_CRITICAL_SECTION
{
    private long data;
}
