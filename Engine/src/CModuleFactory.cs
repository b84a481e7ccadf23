/// <summary>
/// Opaque 72-byte block: one named long, then 64 unnamed bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=72)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CModuleFactory
{
    private long data;
}
