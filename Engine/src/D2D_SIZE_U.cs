/*
 * Declares an 8-byte native-layout value type that holds a width.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// Size = 8 fixes the struct at eight bytes, beyond this field's four.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct D2D_SIZE_U {
    private Int32 width;
}
