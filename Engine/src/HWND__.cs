/// <summary>
/// Public four-byte opaque block, exactly filled by its int.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=4)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct HWND__
{
    private int data;
}
