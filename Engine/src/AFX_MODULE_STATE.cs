/// <summary>
/// Reserves 264 opaque bytes and is marked as holding an unmanaged array that may overflow; only
/// one long is named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=264)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct AFX_MODULE_STATE
{
    private long data;
}
