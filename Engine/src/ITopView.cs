/// <summary>
/// ILegacyGuiModule.BuildWidget takes a pointer to this 8-byte block.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
public struct ITopView
{
    private long data;
}
