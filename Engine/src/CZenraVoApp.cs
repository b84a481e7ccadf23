/// <summary>
/// Public opaque 2024-byte block, the largest here, marked as holding an overflow-prone array.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=2024)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
public struct CZenraVoApp
{
    private long data;
}
