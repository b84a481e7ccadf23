namespace std
{
    /// <summary>
    /// Eight bytes by Size; a native container that BuildWidget fills through a pointer.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    public struct at
    {
        private long data;
    }
}
