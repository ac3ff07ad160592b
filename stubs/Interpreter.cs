// Stand-in for the Telsalin interpreter (the native host that loads this bridge) and the
// system pieces it hands in: its values (Pocket, LOCALP), its interface blocks
// (sTelsalinInterfaces' IDYALOG... structs), Windows' critical section and COM IUnknown, and the
// host imports that the bridge calls (ObjectToPock, PockToObject, OutputStatusString).
// APL values are held as .NET values: numbers, strings, object[] for nested vectors, rank-2
// arrays for matrices. A Pocket holds one value (through a GCHandle); a LOCALP holds a Pocket*.
// APL functions that the bridge calls back are named functions that the host registers here
// (RegisterAplFunction); RunAplFunction runs one by name with its arguments.
//
// What the interpreter hands in, and what the bridge answers, as this stand-in lays it out:
//   LoadAssemblies names     the using-list, one entry a line ('\n'), each "namespace,assembly";
//                            the assembly a file or assembly name, none for mscorlib's
//   IsTypeOrNamespace        1 a type, 2 a namespace, 0 neither
//   arguments (LOCALP*)      a Pocket holding object[], one element an argument
//   ExecuteMethodArgs        +0 object handle (0: static)  +8 type handle (0: the object's)
//                            +16 char* method name  +24 LOCALP* arguments  +32 LOCALP* result
//                            +40 exception handle (out)  +48 constructor handle (CallBaseConstructor)
//   tagNET_FROM_APL          +0 type handle  +8 char* name  +16 LOCALP* arguments
//                            +24 handle of the method, constructor or property that fits (out)
//   GetConstructors flags    1 one takes no arguments, 2 one takes some
//   FindNetDefaultProp fnsyn 1 it exists, 2 it takes index arguments, 4 it can be read
//   IsMember, GetMemberFlags kind bits: 1 method, 2 property, 4 field, 8 event, 16 nested class
//   FindOverrideTargets Fn   a Pocket holding object[] { name, number of arguments }
//   Cast code                0 the APL value in args, 1 the object of the handle
//   ReadUnicodeFile bytes    at most that many bytes read; less than 0: the whole file
//   SetDataTableContents     data: a matrix (object[,]); flags: 1 keep the rows there are
//   SetEventHandler events   a Hashtable: event name -> the APL function that handles it
//   GetEventArgs             iargs: Type[] of the arguments; imethod: the delegate's Invoke
//   NewNamespace ints        the interfaces' names, comma separated
//   EmitFunction Fn          object[] { name, result type (null: none), object[] parameter
//                            types, the APL function that it runs }
//   EmitField fld, flags     object[] { name, type }; flags 1: static
//   EmitEvent event_         object[] { name, delegate type }
//   NetControlGetIUnknown    the container's COM IUnknown (Marshal.GetIUnknownForObject)
//   DATA_HANDLER_INFO        +0 kind (0 vector, 1 namespace, 2 table)  +4 id  +8 token
//                            +12 the handler's handle (out)  +20 parent handler's handle
//                            +28 rows  +32 cols  +36 source row  +40 source col (in the parent)
//                            +48 Pocket* of the names (object[])  +76 the name's characters
//   DATA_HANDLER_UPDATE      +0 new count (-1 the same)  +8 Pocket* changed indices (int[],
//                            0: all)  +16 char* name
//   GetMethodDisplayFormArgs +0 object handle  +8 type handle  +16 char* method name
//                            +24 LOCALP* result
using System;
using System.Collections.Generic;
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
    static Dictionary<string, Func<object[], object>> aplFunctions = new Dictionary<string, Func<object[], object>>();

    public static void RegisterAplFunction(string name, Func<object[], object> fn) {
        lock (aplFunctions) aplFunctions[name] = fn;
    }

    public static object RunAplFunction(sTelsalinInterfaces* sdyalog, string name, object[] args) {
        Func<object[], object> fn;
        lock (aplFunctions) fn = aplFunctions[name];
        return fn(args);
    }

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

    public static void FillExecuteMethodArgs(ExecuteMethodArgs* a, tagGCHANDLE* o, tagGCHANDLE* type, char* name, LOCALP* args, LOCALP* result, tagGCHANDLE* ctor) {
        byte* b = (byte*)a;
        *(tagGCHANDLE**)b = o;
        *(tagGCHANDLE**)(b + 8) = type;
        *(char**)(b + 16) = name;
        *(LOCALP**)(b + 24) = args;
        *(LOCALP**)(b + 32) = result;
        *(tagGCHANDLE**)(b + 40) = null;
        *(tagGCHANDLE**)(b + 48) = ctor;
    }

    public static tagGCHANDLE* ExecuteMethodException(ExecuteMethodArgs* a) {
        return *(tagGCHANDLE**)((byte*)a + 40);
    }

    public static void FillNetFromApl(tagNET_FROM_APL* f, tagGCHANDLE* type, char* name, LOCALP* args) {
        *(tagGCHANDLE**)f = type;
        *(char**)((byte*)f + 8) = name;
        *(LOCALP**)((byte*)f + 16) = args;
    }

    public static tagGCHANDLE* NetFromAplMatch(tagNET_FROM_APL* f) {
        return *(tagGCHANDLE**)((byte*)f + 24);
    }

    public static void FillGetMethodDisplayFormArgs(GetMethodDisplayFormArgs* a, tagGCHANDLE* o, tagGCHANDLE* type, char* name, LOCALP* result) {
        *(tagGCHANDLE**)a = o;
        *(tagGCHANDLE**)((byte*)a + 8) = type;
        *(char**)((byte*)a + 16) = name;
        *(LOCALP**)((byte*)a + 24) = result;
    }

    public static void FillDataHandlerInfo(DATA_HANDLER_INFO* info, int kind, int id, int token, int parent, int rows, int cols, int sourceRow, int sourceCol, object[] names, string name) {
        byte* b = (byte*)info;
        *(int*)b = kind;
        *(int*)(b + 4) = id;
        *(int*)(b + 8) = token;
        *(int*)(b + 20) = parent;
        *(int*)(b + 28) = rows;
        *(int*)(b + 32) = cols;
        *(int*)(b + 36) = sourceRow;
        *(int*)(b + 40) = sourceCol;
        *(Pocket**)(b + 48) = ObjectToPock(null, names);
        Marshal.Copy((name + "\0").ToCharArray(), 0, (IntPtr)(b + 76), name.Length + 1);
    }

    public static int DataHandlerInfoHandle(DATA_HANDLER_INFO* info) {
        return *(int*)((byte*)info + 12);
    }

    public static void FillDataHandlerUpdate(DATA_HANDLER_UPDATE* update, int count, int[] indices, char* name) {
        *(int*)update = count;
        *(Pocket**)((byte*)update + 8) = null == indices ? null : ObjectToPock(null, indices);
        *(char**)((byte*)update + 16) = name;
    }
}
