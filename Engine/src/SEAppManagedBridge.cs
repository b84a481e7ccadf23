/// <summary>
/// Opaque 16-byte native block; only the leading long is named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct SEAppManagedBridge
{
    private long data;
}
