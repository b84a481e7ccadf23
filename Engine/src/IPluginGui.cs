/// <summary>
/// Opaque 8-byte block, exactly one long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct IPluginGui
{
    private long data;
}
