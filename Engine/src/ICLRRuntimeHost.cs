/// <summary>
/// Opaque 8-byte block, exactly one long, so no padding is reserved.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct ICLRRuntimeHost
{
    private long data;
}
