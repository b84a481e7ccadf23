/// <summary>
/// Public opaque 8-byte block; its int names the first four bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct CPoint
{
    private int data;
}
