using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// A 4-byte handle to a native string. It is copied and released only through these helpers, never
/// by plain assignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct DString
{
    /// <summary>
    /// Copies through the native routine so that the target gets its own reference.
    /// </summary>
    [SpecialName]
    public static unsafe void CopyFrom(DString* target, DString* source)
    {
        Module1.DString_CopyFrom(target, source);
    }

    [SpecialName]
    public static unsafe void Release(DString* value)
    {
        Module1.DString_Release(value);
    }
}

/// <summary>
/// Wide-string counterpart of DString, with the same 4-byte layout and the same copy and release
/// rules.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct WString
{
    [SpecialName]
    public static unsafe void CopyFrom(WString* target, WString* source)
    {
        Module1.WString_CopyFrom(target, source);
    }

    [SpecialName]
    public static unsafe void Release(WString* value)
    {
        Module1.WString_Release(value);
    }
}
