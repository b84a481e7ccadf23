/// <summary>
/// Opaque 904-byte block marked overflow-prone; 1120 bytes smaller than CZenraVoApp.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=904)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CZenraVoAppBase
{
    private long data;
}
