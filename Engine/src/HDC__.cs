/// <summary>
/// Four-byte opaque block; the int field spans all of it.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=4)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct HDC__
{
    private int data;
}
