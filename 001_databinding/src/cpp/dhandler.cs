/*
 * Declares fixed-size opaque structs for native data used from unsafe code. Each has one private
 * field, so managed code cannot read members by name. StructLayout's Size gives each struct a set
 * byte span, so pointer arithmetic and sizeof match that span. Only pointers to these types are
 * handled; DATA_HANDLER_INFO, for example, is read by raw byte offsets in DataBoundNamespace.Init.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct BCinfo {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 516)]
internal struct BRIDGE_INFO {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct Bigint {
    private long _opaque;
}

/// <summary>
/// Public because DataBoundNamespace.Init, a public method, takes a pointer to it; its 656-byte
/// span bounds the offsets read there.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 656)]
public struct DATA_HANDLER_INFO {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct DATA_HANDLER_NAMES {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 592)]
internal struct DATA_HANDLER_UPDATE {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct TelsalinLoad {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct TelsalinStart {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 144)]
internal struct ExecuteMethodArgs {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct GetMethodDisplayFormArgs {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HDC__ {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct HINSTANCE__ {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HKEY__ {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__ {
    private int _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IClassFactory {
    private long _opaque;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOG {
    private long _opaque;
}
