/// <summary>
/// Opaque 64-byte native block; 56 bytes lie past the named long.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=64)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct GuiPatchAutomator
{
    private long data;
}
