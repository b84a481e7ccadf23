/// <summary>
/// Stands in for a 384-byte native class. Sequential layout with an explicit size reserves the
/// whole block but exposes only one private long, so managed code can hold it or point to it
/// without reading its fields. Copying the value copies all 384 bytes, not just the named eight.
/// The nested types follow the same pattern. The adapter reserves 24 bytes, and the five X-prefixed
/// types reserve 8 bytes each, which their long field fills exactly.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=384)]
[System.Runtime.CompilerServices.NativeCppClassAttribute()]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute()]
internal struct CDocument
{
    private long data;

    /// <summary>
    /// 24 bytes leave 16 unnamed after the long, and it is not marked CLS-compliant.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
    [System.CLSCompliantAttribute(false)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    public struct CDocumentAdapter
    {
        private long data;
    }

    /// <summary>
    /// Eight bytes, exactly its long, so no trailing space is reserved.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    [System.CLSCompliantAttribute(false)]
    public struct XInitializeWithStream
    {
        private long data;
    }

    /// <summary>
    /// Same eight-byte shape as the other X-prefixed nested types.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.CLSCompliantAttribute(false)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    public struct XObjectWithSite
    {
        private long data;
    }

    /// <summary>
    /// Eight-byte opaque block, not marked CLS-compliant.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    [System.CLSCompliantAttribute(false)]
    public struct XOleWindow
    {
        private long data;
    }

    /// <summary>
    /// Eight bytes, exactly filled by its single long.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    [System.CLSCompliantAttribute(false)]
    public struct XPreviewHandler
    {
        private long data;
    }

    /// <summary>
    /// Eight-byte opaque block, not marked CLS-compliant.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.CLSCompliantAttribute(false)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute()]
    public struct XPreviewHandlerVisuals
    {
        private long data;
    }
}
