/// <summary>
/// Opaque 128-byte block, marked overflow-prone; 120 bytes lie past the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=128)]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct ParentProxieNonVisible
{
    private long data;
}
