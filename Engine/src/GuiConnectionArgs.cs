/// <summary>
/// Opaque 40-byte native block, the same size as GuiDisConnectionArgs.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct GuiConnectionArgs
{
    private long data;
}
