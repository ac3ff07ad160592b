// Stand-in for the Telsalin interpreter (the native host that loads this bridge) and the
// system pieces it hands in: its values (Pocket, LOCALP), its interface blocks
// (sTelsalinInterfaces' IDYALOG... structs), Windows' critical section and COM IUnknown, and the
// host imports that the bridge calls (ObjectToPock, PockToObject, OutputStatusString).
// APL values are held as .NET values: numbers, strings, object[] for nested vectors, rank-2
// arrays for matrices. A Pocket holds one value (through a GCHandle); a LOCALP holds a Pocket*.
//
// What the interpreter hands in, and what the bridge answers, as this stand-in lays it out:
//   LoadAssemblies names     the using-list, one entry a line ('\n'), each "namespace,assembly";
//                            the assembly a file or assembly name, none for mscorlib's
//   IsTypeOrNamespace        1 a type, 2 a namespace, 0 neither
using System;
using System.Runtime.InteropServices;

public struct Pocket {
    public IntPtr value;
}

public unsafe struct LOCALP {
    public Pocket* p;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOGOBJECTS { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOGMEMORYMANAGER { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOGTRANSLATE { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOGSYNC { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IDYALOGMETADATA { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct _RTL_CRITICAL_SECTION { private long _opaque; }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IUnknown { private long _opaque; }

static unsafe partial class Module1 {
    public static Pocket* ObjectToPock(sTelsalinInterfaces* sdyalog, object value) {
        Pocket* p = (Pocket*)Marshal.AllocHGlobal(sizeof(Pocket));
        p->value = GCHandle.ToIntPtr(GCHandle.Alloc(value));
        return p;
    }

    public static object PockToObject(sTelsalinInterfaces* sdyalog, Pocket* p) {
        return null == p ? null : GCHandle.FromIntPtr(p->value).Target;
    }

    public static void OutputStatusString(sTelsalinInterfaces* sdyalog, int window, string msg, int kind) {
        Console.Out.WriteLine(msg);
    }
}
