/// <summary>
/// Opaque 104-byte native block; only the leading long is named.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=104)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
internal struct CommandMgr
{
    private long data;
}
