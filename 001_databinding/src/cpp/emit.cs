using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Telsalin.Data.Databinding;

//
//  Compile an APL workspace into a .NET assembly. A workspace is a
//  TelsalinWorkspace; each APL class in it a NamespaceEmitter, whose methods
//  run the APL functions through the interpreter.
//
class NamespaceEmitter : INamespaceDisposer {
    public TelsalinWorkspace ws;
    public TypeBuilder tb;
    public Type created;

    public void DisposeOfNamespace() {
        tb = null;
        created = null;
    }
}

public partial class AppDomainThunksImplementation {
    //
    //  CallApl - what the methods of an emitted class call: the APL function
    //  with their arguments, its result as their result type.
    //
    public static unsafe object CallApl(string fn, object[] args, Type result) {
        // The methods of emitted classes pass their arguments boxed in declared order, with their
        // declared return type.
        object r = Module1.RunAplFunction(null, fn, args);
        // A void method pops this value, so null is returned for it.
        return TelsalinNet.Utils.IsVoid(result) ? null : Module1.ResultAs(r, result);
    }
}

static unsafe partial class Module1 {
    static Type TypeByName(tagGCHANDLE* asms, string name) {
        // Looks in asms first; Type.GetType is called with throwOnError, so an unknown name throws
        // instead of yielding null.
        fixed (char* cp = name) return _IsType(asms, cp) ?? Type.GetType(name, true);
    }

    //
    //  _NewWorkspace - flags: 1 allow partially trusted callers, 64 strong
    //  name from the key file, 128 with its public key only (delay signed).
    //
    public static tagGCHANDLE* _NewWorkspace(sTelsalinInterfaces* sdyalog, tagDYALOGWORKSPACEINFO* info, long ptrs) {
        TelsalinWorkspace ws = new TelsalinWorkspace();
        ws.sdyalog = sdyalog;
        ws._flags = info->Flags;
        ws._ptrs = (int)ptrs;
        ws._File = Path.GetFullPath(new string(info->File));
        ws._NamespaceDictionary = new Hashtable();
        ws.BuildAssemblyName(new string(info->Name), info);
        // The assembly is saved into the directory of the workspace file, and the module carries
        // that file's name, so the Save in _FinalizeWorkspace writes the manifest module there.
        ws._AssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(ws._AssemblyName, AssemblyBuilderAccess.RunAndSave, Path.GetDirectoryName(ws._File));
        ws._ModuleBuilder = ws._AssemblyBuilder.DefineDynamicModule(ws._AssemblyName.Name, Path.GetFileName(ws._File));
        if (0 != info->Debug) ws.AddTelsalinDebugAttribute(info->Debug);
        ws.AddIsolationAttribute(info->Isolation);
        if (null != info->CommandLine) ws.AddCommandLineAttribute(new string(info->CommandLine));
        if (0 != (ws._flags & 1)) ws.AddPartiallyTrustedAttribute();
        if (0 != (ws._flags & 64)) ws.AddAssemblyKeyFileAttribute(new string(info->KeyFile));
        if (0 != (ws._flags & 128)) ws.AddDelaySignAttribute();
        return SaveObject(ws);
    }

    //
    //  _NewNamespace - a public class (nested in hNS when given), its base
    //  class and its interfaces (comma separated) named under asms.
    //
    public static tagGCHANDLE* _NewNamespace(tagGCHANDLE* hWS, tagGCHANDLE* hNS, LOCALP* Class, int id, char* name, char* base_, char* ints, char* file, tagGCHANDLE* asms, int dbg) {
        NamespaceEmitter e = new NamespaceEmitter();
        NamespaceEmitter parent = GetSavedObject(hNS) as NamespaceEmitter;
        e.ws = (TelsalinWorkspace)GetSavedObject(hWS);
        // A null or empty base name means the class derives from object.
        string b = null == base_ ? "" : new string(base_), n = new string(name);
        Type bt = 0 == b.Length ? typeof(object) : TypeByName(asms, b);
        Type[] its = Type.EmptyTypes;
        // An empty string gives no interfaces; names are trimmed, so "IA, IB" yields IA and IB.
        if (null != ints && 0 != *ints) its = Array.ConvertAll(new string(ints).Split(','), i => TypeByName(asms, i.Trim()));
        // The class is nested only when hNS holds a NamespaceEmitter; otherwise it is a top-level
        // public type.
        e.tb = null != parent ? parent.tb.DefineNestedType(n, TypeAttributes.NestedPublic, bt, its) : e.ws._ModuleBuilder.DefineType(n, TypeAttributes.Public, bt, its);
        e.ws.AddSourceFileAttribute(file);
        // The dictionary is keyed by simple name, so a later class with the same name replaces an
        // earlier one.
        e.ws._NamespaceDictionary[n] = e;
        AppDomainThunksImplementation.AddNamespaceToDisposeList(e);
        return SaveObject(e);
    }

    public static object _GetTypeBuilder(tagGCHANDLE* handle) {
        return ((NamespaceEmitter)GetSavedObject(handle)).tb;
    }

    //
    //  _EmitFunction - Fn: (name, result type, parameter types, APL function);
    //  a public method that runs the APL function.
    //
    public static int _EmitFunction(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* Fn) {
        object[] fn = (object[])PockToObject(null, Fn->p);
        // A null result type makes a void method.
        Type rt = (Type)fn[1] ?? typeof(void);
        Type[] ps = Array.ConvertAll((object[])fn[2], p => (Type)p);
        MethodBuilder mb = ((NamespaceEmitter)GetSavedObject(ns)).tb.DefineMethod((string)fn[0], MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, rt, ps);
        ILGenerator il = mb.GetILGenerator();
        // The stack is built for CallApl(fn, args, result): the name, then the object array, then
        // the result type.
        il.Emit(OpCodes.Ldstr, (string)fn[3]);
        il.Emit(OpCodes.Ldc_I4, ps.Length);
        il.Emit(OpCodes.Newarr, typeof(object));
        for (int i = 0; i < ps.Length; ++i) {
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Ldc_I4, i);
            // Argument 0 is this, so parameter i is argument i + 1; the Ldarg operand is 16 bits
            // wide.
            il.Emit(OpCodes.Ldarg, (short)(i + 1));
            // Stelem_Ref stores references, so value types must be boxed first.
            if (ps[i].IsValueType) il.Emit(OpCodes.Box, ps[i]);
            il.Emit(OpCodes.Stelem_Ref);
        }
        il.Emit(OpCodes.Ldtoken, rt);
        il.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"));
        il.Emit(OpCodes.Call, typeof(AppDomainThunksImplementation).GetMethod("CallApl"));
        // For a void method, CallApl's null is discarded; otherwise Unbox_Any unboxes value types
        // and casts reference types.
        if (TelsalinNet.Utils.IsVoid(rt)) il.Emit(OpCodes.Pop);
        else il.Emit(OpCodes.Unbox_Any, rt);
        il.Emit(OpCodes.Ret);
        return 1;
    }

    //
    //  _EmitField - fld: (name, type); flags 1: static.
    //
    public static int _EmitField(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* fld, ulong flags) {
        object[] f = (object[])PockToObject(null, fld->p);
        ((NamespaceEmitter)GetSavedObject(ns)).tb.DefineField((string)f[0], (Type)f[1], FieldAttributes.Public | (0 != (flags & 1) ? FieldAttributes.Static : 0));
        return 1;
    }

    static MethodBuilder EventAccessor(TypeBuilder tb, FieldBuilder f, string prefix, string op) {
        MethodBuilder m = tb.DefineMethod(prefix + f.Name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(void), new Type[] { f.FieldType });
        ILGenerator il = m.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, f);
        il.Emit(OpCodes.Ldarg_1);
        // Combine and Remove return Delegate, so the result is cast back to the field type; Remove
        // can yield null, which the cast lets through.
        il.Emit(OpCodes.Call, typeof(Delegate).GetMethod(op, new Type[] { typeof(Delegate), typeof(Delegate) }));
        il.Emit(OpCodes.Castclass, f.FieldType);
        il.Emit(OpCodes.Stfld, f);
        il.Emit(OpCodes.Ret);
        return m;
    }

    //
    //  _EmitEvent - event_: (name, delegate type); a public event whose
    //  delegate field has its name, as C# field-like events have.
    //
    public static int _EmitEvent(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* event_) {
        object[] ev = (object[])PockToObject(null, event_->p);
        TypeBuilder tb = ((NamespaceEmitter)GetSavedObject(ns)).tb;
        // The private field shares the event's name, so _RaiseEvent can find it by that name.
        FieldBuilder f = tb.DefineField((string)ev[0], (Type)ev[1], FieldAttributes.Private);
        EventBuilder eb = tb.DefineEvent((string)ev[0], EventAttributes.None, (Type)ev[1]);
        eb.SetAddOnMethod(EventAccessor(tb, f, "add_", "Combine"));
        eb.SetRemoveOnMethod(EventAccessor(tb, f, "remove_", "Remove"));
        return 1;
    }

    public static int _FinalizeNamespace(tagGCHANDLE* hEmit) {
        NamespaceEmitter e = (NamespaceEmitter)GetSavedObject(hEmit);
        // Methods, fields and events must be emitted before this, because the type cannot change
        // after CreateType.
        e.created = e.tb.CreateType();
        return 1;
    }

    //
    //  _FinalizeWorkspace - the version attributes, the workspace itself when
    //  wsid names it, and the assembly saved to its file; its handle.
    //
    public static tagGCHANDLE* _FinalizeWorkspace(tagGCHANDLE* hEmit, char* name, char* resource, char* wsid) {
        TelsalinWorkspace ws = (TelsalinWorkspace)GetSavedObject(hEmit);
        ws.AddVersionAttributes();
        // An empty wsid adds no workspace resource.
        if (null != wsid && 0 != *wsid) ws.AddWorkspaceResource(wsid);
        ws._AssemblyBuilder.Save(Path.GetFileName(ws._File));
        // Once set, this marks the workspace as saved, and _EmitClearAppDomain keeps it and its
        // classes.
        ws._save = 1;
        return SaveObject(ws._AssemblyBuilder);
    }

    //
    //  _EmitClearAppDomain - forgets every workspace not saved, and its classes.
    //
    public static void _EmitClearAppDomain() {
        lock (saved)
            for (int id = 1; id < saved.Count; ++id) {
                NamespaceEmitter e = saved[id] as NamespaceEmitter;
                TelsalinWorkspace ws = null != e ? e.ws : saved[id] as TelsalinWorkspace;
                if (null != ws && 0 == ws._save) DestroyHandle((tagGCHANDLE*)id);
            }
    }
}
