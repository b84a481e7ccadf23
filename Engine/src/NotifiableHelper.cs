/// <summary>
/// Public opaque 40-byte native block; 32 bytes follow the long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct NotifiableHelper
{
    private long data;
}
