/*
 * Exposes .NET operations to native Telsalin code as a table of function pointers. The static
 * constructor runs InternalSetThunks, which assigns each static thunk to a field of the global
 * tagDelegates struct, keeps that struct in Fns and marshals it into unmanaged memory whose
 * address is held in Thunks. Most thunks take an opaque pThis and an sTelsalinInterfaces pointer
 * first and pass the rest on to Module1, some first turning GC handles into objects or types with
 * GetSavedObject and GetSavedType. When the AppDomain unloads, unload_domain runs every registered
 * INamespaceDisposer and writes zero at the start of the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Reflection.Emit;

using System.Windows.Forms;

using Telsalin.Data.Databinding;
using Telsalin;


public partial class AppDomainThunksImplementation {
    //
    //  1. some definitions
    //

    public static long Thunks;
    /// <summary>
    /// LoadAssemblies sets this to 1 after it shows its first exception; while it is nonzero, later
    /// exceptions there return null without being shown. Nothing in this class sets it back to 0.
    /// </summary>
    public static int failed;
    /// <summary>
    /// Read only by unload_domain, which calls DisposeOfNamespace on each entry in the order they
    /// were added. Entries are never removed, so a disposer added twice is called twice.
    /// </summary>
    static List<INamespaceDisposer> NamespaceDisposers = new List<INamespaceDisposer>();
    
    //--------------------------------------------------------------------------
    //
    // provide a way for the corresponding AppDomain in Telsalin to be unloaded.
    //
    public static void AddNamespaceToDisposeList(INamespaceDisposer ns) {
        // There is no duplicate check. The list is static, so its entries stay reachable for as
        // long as the AppDomain exists.
        NamespaceDisposers.Add(ns);
    }

    //
    //  2. Delegate definitions that are the thunks through to the Telsalin code.
    //

    unsafe private static int CallBaseConstructor(void* pThis, sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) {
        // Only the interfaces pointer and the argument block are passed on; pThis stays in the
        // thunk, as it does for most thunks below.
        return Module1._CallBaseConstructor(sdyalog, args);
    }

    unsafe private static tagGCHANDLE* GetConstructors(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, int* flags) {
        // Only the type handle and the flags pointer reach Module1 here; the interfaces pointer is
        // not passed on.
        return Module1._GetConstructors(type, flags);
    }

    unsafe private static tagGCHANDLE* Load(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, tagGCHANDLE* type, LOCALP* Args) {
        // The trailing 0 is a constant fixed by this thunk, so every native Load call reaches
        // Module1._Load with the same final argument.
        return Module1._Load(sdyalog, ac, name, type, Args, 0);
    }

    unsafe private static int ExecuteMethod(void* pThis, sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) {
        // Returns Module1._ExecuteMethod's int as is, so its meaning on success or failure is set
        // there.
        return Module1._ExecuteMethod(sdyalog, args);
    }

    unsafe private static int GetProperty(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args) {
        // GetProperty, GetField and SetField share this shape and each add a fixed 0 after args;
        // only SetProperty also passes the native indexable flag after that 0.
        return Module1._GetProperty(sdyalog, handle, method, args, 0);
    }

    unsafe private static int SetProperty(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int indexable) {
        // indexable comes from the native caller and is passed through unchanged after the
        // constant 0.
        return Module1._SetProperty(sdyalog, handle, method, args, 0, indexable);
    }

    unsafe private static int GetField(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args) {
        return Module1._GetField(sdyalog, handle, method, args, 0);
    }

    unsafe private static int SetField(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args) {
        return Module1._SetField(sdyalog, handle, method, args, 0);
    }

    unsafe private static int SetEventHandlerWeak(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, ulong space, ulong classdef, char* name, char *fn) {
        // Turns the handle into its saved object first. When no object comes back, the thunk
        // returns 0 and Module1._SetEventHandlerWeak is never called.
        object o = Module1.GetSavedObject(handle);
        if (null != o) {
            // The object's runtime type, not a declared type, is what the event wiring receives.
            Type t = o.GetType();
            // The events handle is read through as Hashtable, so a saved object of any other type
            // arrives as null.
            return Module1._SetEventHandlerWeak(sdyalog, t, o, idx, Module1.GetSavedObject(events) as Hashtable, space, classdef, name, fn);
        }
        return 0;
    }

    unsafe private static int SetEventHandler(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, int inst, int cls, char* name, char *fn, int server) {
        // Same guard as SetEventHandlerWeak: no saved object means 0. Here the instance, class and
        // server integers take the place of the two ulong values.
        object o = Module1.GetSavedObject(handle);
        if (null != o) {
            Type t = o.GetType();
            return Module1._SetEventHandler(sdyalog, t, o, idx, Module1.GetSavedObject(events) as Hashtable, inst, cls, name, fn, server);
        }
        return 0;
    }

    unsafe private static int GetEventHandler(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, char *name) {
        // Unlike the two setters, this passes the raw handles on without turning them into objects
        // here.
        return Module1._GetEventHandler(sdyalog, handle, idx, events, name);
    }

    unsafe private static int IsInterfaceMethod(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, char* name) {
        // The handle must hold a Type for the lookup below to work. new string(name) copies
        // characters up to the first NUL, so name must be NUL-terminated.
        Type t = Module1.GetSavedObject(type) as Type;
        MethodInfo m = t.GetMethod(new string(name));
        // flags stays 0 when no public method of that exact name is found, and that 0 is the "not
        // a method" answer.
        int flags = 0;
        if (null != m) {
            Type rt = m.ReturnType;
            // Bit 1 means found, bit 2 means it takes parameters and bit 4 means
            // TelsalinNet.Utils.IsVoid does not report the return type as void. A one-argument
            // method with a non-void result gives 1|2|4 = 7, a parameterless void one gives 1, and
            // an unknown name gives 0.
            flags = (m.GetParameters().Length > 0 ? 2 : 0) | 1 | (null != rt && !TelsalinNet.Utils.IsVoid(rt) ? 4 : 0);
        }
        return flags;
    }

    unsafe private static int IsMember(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* name, int* fnsyn, tagGCHANDLE** list, int /* flags */flags) {
        object o = Module1.GetSavedObject(handle);
        // GetSavedType chooses the type from the saved object and the type handle. This lets a
        // member be looked up on a type given separately from the object.
        Type t = Module1.GetSavedType(o, type);

        // When no type can be resolved, the query ends with 0 before Module1._IsMember runs.
        if (null == t) return 0;
        return Module1._IsMember(t, o, name, fnsyn, list, flags);
    }

    unsafe private static int NameIsEvent(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* name) {
        object o = Module1.GetSavedObject(handle);
        if (null != o) {
            // The type comes from the same object-and-type-handle resolution as IsMember. A handle
            // with no saved object returns 0 without any lookup.
            return Module1._IsEvent(Module1.GetSavedType(o, type), name);
        }
        return 0;
    }

    unsafe private static uint GetTypeFlags(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        uint flags = 0;
        // Anything in the handle other than a Type gives 0.
        Type t = Module1.GetSavedObject(handle) as Type;
        if (null != t) {
            // Bit 1 is interface and bit 2 is sealed. An interface gives 1, a struct or sealed
            // class gives 2, and an ordinary class open to derivation gives 0.
            if (t.IsInterface)
                flags |= 1;
            if (t.IsSealed)
                flags |= 2;
        }
        return flags;
    }

    unsafe private static tagGCHANDLE* GetTypeBuilder(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // The builder from _GetTypeBuilder is wrapped in a new saved handle, so the caller gets a
        // handle that Destroy can later release.
        return Module1.SaveObject(Module1._GetTypeBuilder(handle));
    }

    unsafe private static int Destroy(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // Returns DestroyHandle's result, unlike EmitDestroy, which discards it.
        return Module1.DestroyHandle(handle);
    }

    unsafe private static int GetDesc(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* cp, int len, int full) {
        return Module1._GetDesc(handle, type, cp, len, full);
    }

    unsafe private static int IsType(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* cp, tagGCHANDLE** handle) {
        // Module1._IsType performs the search from the assembly-cache handle and the native name.
        Type t = Module1._IsType(ac, cp);
        // handle is optional. When it is null, only the 1/0 answer comes back. Otherwise it gets a
        // new saved handle to the found Type, or null when nothing matched.
        if (null != handle)
            if (null == t) *handle = null; else *handle = Module1.SaveObject(t);
        return (null == t) ? 0 : 1;
    }

    unsafe private static int _ToString(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp) {
        return Module1.__ToString(sdyalog, handle, type, lp);
    }

    unsafe private static tagGCHANDLE* CreateTelsalinException(void* pThis, sTelsalinInterfaces* sdyalog, int error, char* msg, char* stack, char* source) {
        return Module1._CreateTelsalinException(error, msg, stack, source);
    }

    unsafe private static tagGCHANDLE* CreateException(void* pThis, sTelsalinInterfaces* sdyalog, LOCALP* lp) {
        return Module1._CreateException(lp);
    }

    unsafe static int BridgeStop(void* pThis, sTelsalinInterfaces* sdyalog) {
        // Always reports 1, so nothing about the outcome of _BridgeStop reaches the native caller.
        Module1._BridgeStop();
        return 1;
    }

    unsafe static int LoadAssembly(void* pThis, sTelsalinInterfaces* sdyalog, char *file, int read, char* ebuf, ulong elen) {
        return Module1._LoadAssembly(sdyalog, file, read, ebuf, elen);
    }

    unsafe static tagGCHANDLE* LoadAssemblies(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* domain, tagGCHANDLE* ac, char* names) {
        // rslt stays null if _LoadAssemblies throws, so a null handle is what the native caller
        // sees as failure.
        tagGCHANDLE* rslt = null;
        try {
            rslt = Module1._LoadAssemblies(sdyalog, domain, ac, names);
        } catch (Exception e) {
            // Only the first exception caught here is passed to _DisplayException. After that,
            // failed stays 1, and later failures return null with nothing shown.
            if (failed == 0) {
                Module1._DisplayException(sdyalog, e, 0);
                failed = 1;
            }
        }
        return rslt;
    }

    unsafe private static tagGCHANDLE* Cast(void *pThis, sTelsalinInterfaces* sdyalog, int code, tagGCHANDLE* type, tagGCHANDLE *  handle, LOCALP* args) {
        return Module1._Cast(sdyalog, code, type, handle, args);
    }

    unsafe private static int DisplayException(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int debug) {
        // A saved object that is not an Exception reaches _DisplayException as null through as.
        // The thunk returns 1 either way.
        Module1._DisplayException(sdyalog, Module1.GetSavedObject(handle) as Exception, debug);
        return 1;
    }

    unsafe private static bool IsNamespace(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name) {
        // The bool result crosses to native code under the default delegate marshalling, which is
        // a four-byte Win32 BOOL.
        return Module1._IsNamespace(sdyalog, ac, name);
    }

    unsafe private static int IsTypeOrNamespace(void* pThis, sTelsalinInterfaces* sdyalog, char* list) {
        // new string(char*) copies up to the first NUL, so list must be NUL-terminated. Module1
        // receives the managed copy, not the pointer.
        return Module1._IsTypeOrNamespace(new string(list));
    }

    unsafe private static int Compact(void* pThis, sTelsalinInterfaces* sdyalog) {
        return Module1._Compact();
    }

    unsafe private static int ListAllMetaData(void* pThis, sTelsalinInterfaces* sdyalog) {
        return Module1._ListAllMetaData(sdyalog);
    }

    unsafe private static int InstallMetaDataForType(void* pThis, sTelsalinInterfaces* sdyalog, char* type) {
        // The type name is copied to a managed string the same way, so it must be NUL-terminated.
        return Module1._InstallMetaDataForType(sdyalog, new string(type));
    }

    unsafe private static int SameReference(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* id1, tagGCHANDLE* id2) {
        return Module1._SameReference(id1, id2);
    }

    unsafe private static Pocket* ReadUnicodeFile(void* pThis, sTelsalinInterfaces* sdyalog, char * file, int bytes_to_read) {
        // Only the file name is converted. bytes_to_read and the interfaces pointer go on
        // unchanged, and the Pocket pointer comes back as given.
        return Module1._ReadUnicodeFile(sdyalog, new string(file), bytes_to_read);
    }

    unsafe private static tagGCHANDLE* DupHandle(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // Duplicating the handle is left entirely to DupSavedObject; the thunk adds nothing.
        return Module1.DupSavedObject(handle);
    }

    unsafe private static int InSysError(void* pThis, sTelsalinInterfaces* sdyalog, int code, int err) {
        // code and err are not passed on because _InSysError takes no arguments here. The thunk
        // always returns 1.
        Module1._InSysError();
        return 1;
    }

    unsafe private static int Break(void* pThis, sTelsalinInterfaces* sdyalog, char* str) {
        // Stops in the debugger. If execution resumes, the thunk returns 1.
        System.Diagnostics.Debugger.Break();
        return 1;
    }

    unsafe private static int SortRefArray(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE** handles, ulong len, int up) {
        return Module1._SortRefArray(sdyalog, handles, len, up);
    }

    unsafe private static int InUse(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // Turns IsAllocated's bool into 1 or 0, because the native side expects an int.
        return Module1.IsAllocated(handle) ? 1 : 0;
    }

    unsafe private static tagGCHANDLE* NewWorkspace(void* pThis, sTelsalinInterfaces* sdyalog, tagDYALOGWORKSPACEINFO* info, long ptrs) {
        // Forwards the workspace description and ptrs as given and returns Module1's handle
        // directly, without saving it again here.
        return Module1._NewWorkspace(sdyalog, info, ptrs);
    }

    unsafe private static int EmitFunction(void *pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* Fn) {
        // ws and ns are handles passed straight through; all work on the function description Fn
        // is done in Module1._EmitFunction.
        return Module1._EmitFunction(ws, ns, Fn);
    }

    unsafe private static int EmitField(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* fld, ulong flags) {
        // flags is forwarded unchanged as a ulong after the field description.
        return Module1._EmitField(ws, ns, fld, flags);
    }

    unsafe private static int EmitEvent(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* event_) {
        return Module1._EmitEvent(ws, ns, event_);
    }

    unsafe private static int RaiseEvent(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args) {
        return Module1._RaiseEvent(sdyalog, handle, name, args);
    }

    unsafe private static int GetEventArgs(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args, tagGCHANDLE** iargs, tagGCHANDLE** imethod) {
        return Module1._GetEventArgs(sdyalog, handle, name, args, iargs, imethod);
    }

    unsafe private static tagGCHANDLE* NewNamespace(void* pThis, sTelsalinInterfaces* sdyalog,
        tagGCHANDLE* hWS, tagGCHANDLE* hNS, LOCALP *Class, int id, char* name, char* base_, char* ints, 
        char* file, tagGCHANDLE *asms, int dbg) {
        // All ten native arguments go to Module1._NewNamespace in the same order; only pThis and
        // the interfaces pointer are dropped.
        return Module1._NewNamespace(hWS, hNS, Class, id, name, base_, ints, file, asms, dbg);
    }

    unsafe private static tagGCHANDLE* FinalizeWorkspace(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit, char* name, char* resource, char* wsid) {
        return Module1._FinalizeWorkspace(hEmit, name, resource, wsid);
    }

    unsafe private static int FinalizeNamespace(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit) {
        // Returns _FinalizeNamespace's int as is for the emit handle hEmit.
        return Module1._FinalizeNamespace(hEmit);
    }

    unsafe private static void EmitDestroy(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit) {
        // The delegate type returns void, so DestroyHandle's result is discarded here, unlike in
        // Destroy.
        Module1.DestroyHandle(hEmit);
    }

    unsafe private static tagGCHANDLE* EnumeratorCreate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // Returns the handle made by _EnumeratorCreate; EnumeratorGetNext and EnumeratorGetAll
        // take such a handle as their handle argument.
        return Module1._EnumeratorCreate(handle);
    }

    unsafe private static int EnumeratorGetNext(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) {
        return Module1._EnumeratorGetNext(sdyalog, handle, lp);
    }

    unsafe private static int EnumeratorGetAll(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) {
        return Module1._EnumeratorGetAll(sdyalog, handle, lp);
    }

    unsafe static int _Sync(void* pThis, sTelsalinInterfaces* sdyalog, void* s) {
        // Does nothing with s and always returns 0.
        return 0;
    }


    unsafe private static tagGCHANDLE* GetBaseImplementation(void *pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type) {
        return Module1._GetBaseImplementation(sdyalog, handle, type);
    }

    unsafe private static int ClearAppDomain(void* pThis, sTelsalinInterfaces* sdyalog) {
        // Always returns 1 after _EmitClearAppDomain has run.
        Module1._EmitClearAppDomain();
        return 1;
    }

    unsafe static Pocket* GetNthStackSection(void* pThis, sTelsalinInterfaces *sdyalog, int n) {
        return Module1._GetNthStackSection(sdyalog, n);
    }

    unsafe private static Pocket* delObjectToPock(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int destroy) {
        // The conversion reads the object through the handle before it can be destroyed below.
        // Reversing the two steps would make GetSavedObject work on a destroyed handle.
        Pocket* p = Module1.ObjectToPock(sdyalog, Module1.GetSavedObject(handle));
        // A nonzero destroy releases the handle after conversion. With 0, the handle stays valid
        // for the caller.
        if (0 != destroy) Module1.DestroyHandle(handle);
        return p;
    }

    private static void WinForms_InitInDomain() {
        // This method is not placed in the function table. It just calls WinForms_Init in the
        // domain where it runs.
        Module1.WinForms_Init();
    }

    private static long GetThunksAndStick() {
        // Calling any static member first runs the static constructor, so the value returned is
        // the table address set by InternalSetThunks.
        return Thunks;
    }

    //-------------------------------------------------------------------------
    //
    // Matching of methods, base constructors and properties.
    //
    unsafe static int FindMethodMatch(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        // FindMethodMatch, FindBaseConstructorMatch and FindPropMatch all hand the same
        // tagNET_FROM_APL block to their Module1 counterparts and return their int.
        return Module1._FindMethodMatch(sdyalog, from_apl);
    }

    unsafe static int FindBaseConstructorMatch(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        return Module1._FindBaseConstructorMatch(sdyalog, from_apl);
    }

    unsafe static int FindPropMatch(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        return Module1._FindPropMatch(sdyalog, from_apl);
    }

    unsafe private static int CreateNetThread(void* pThis, sTelsalinInterfaces* sdyalog, void * map) {
        // The map pointer goes on untouched, together with the interfaces pointer.
        return Module1._CreateNetThread(sdyalog, map);
    }

    unsafe private static int AbortNetThread(void* pThis, sTelsalinInterfaces* sdyalog, void *map, int del) {
        // Unlike CreateNetThread, the interfaces pointer is not passed on; map and del are.
        return Module1._AbortNetThread(map, del);
    }

    unsafe private static void unload_domain(object sender, EventArgs e) {
        //
        //  In order for an AppDomain to be unloaded, we need to force the
        //  C# "wrappers" of the DLLs created by Emit and dynamically loaded
        //  into the domain to be released, or else we cannot unload the
        //  domain.
        //
        foreach (INamespaceDisposer ns in NamespaceDisposers) {
            // Disposers run in list order. An exception from one leaves the loop, so later entries
            // are not called.
            ns.DisposeOfNamespace();
        }

        //
        //  After we unload the domain we should not call the lookup
        //  table ever again.
        //
        *(long *)Thunks = 0;
    }

    /// <summary>
    /// Placed in the table so this slot has a target to call. It never changes Thunks.
    /// </summary>
    private static void SetThunks(long dummy) {
        // do nothing - allow it to set the dummy value.
    }
             
    unsafe static int DumpObjectsToPocket(void* pThis, sTelsalinInterfaces* sdyalog, LOCALP* lp) {
        // Returns 0 whatever _DumpObjectsToPocket does, so the native caller gets no status from
        // it.
        Module1._DumpObjectsToPocket(sdyalog, lp);
        return 0;
    }

    /// <summary>
    /// Declares delegate types whose signatures match the thunks. It holds no fields, and Fns below
    /// uses the global tagDelegates type rather than this nested one.
    /// </summary>
    unsafe struct tagDelegates {
        /// <summary>
        /// Each signature must match its thunk exactly; a method group with a different parameter
        /// list would not convert to the delegate type.
        /// </summary>
        public delegate int CallBaseConstructorDelegate(void* pThis, sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args);
        public delegate tagGCHANDLE* GetConstructorsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, int * flags);
        public delegate tagGCHANDLE* LoadDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, tagGCHANDLE* type, LOCALP* Args);
        public delegate int ExecuteMethodDelegate(void * pThis, sTelsalinInterfaces *sdyalog, ExecuteMethodArgs *args);
        public delegate int GetPropertyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args);
        public delegate int SetPropertyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int indexable);
        public delegate int GetFieldDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args);
        public delegate int SetFieldDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args);
        public delegate int SetEventHandlerWeakDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, ulong space, ulong classdef, char* name, char* fn);
        public delegate int SetEventHandlerDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, int inst, int cls, char* name, char* fn, int server);
        public delegate int GetEventHandlerDelegate(void* pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, char* name);
        public delegate int IsInterfaceMethodDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, char* name);
        public delegate int IsMemberDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* name, int* fnsyn, tagGCHANDLE** list, int /* flags */ flags);
        /// <summary>
        /// A return of uint, long, bool or a pointer in these delegates decides how the native side
        /// reads the result, so changing one needs the thunk changed as well.
        /// </summary>
        public delegate int NameIsEventDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* name);
        public delegate uint GetTypeFlagsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate tagGCHANDLE* GetTypeBuilderDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate int DestroyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate int GetDescDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, char* cp, int len, int full);
        public delegate int IsTypeDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* cp, tagGCHANDLE** handle);
        public delegate int _ToStringDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp);
        public delegate tagGCHANDLE* CreateTelsalinExceptionDelegate(void* pThis, sTelsalinInterfaces* sdyalog, int error, char* msg, char* stack, char* source);
        public delegate tagGCHANDLE* CreateExceptionDelegate(void* pThis, sTelsalinInterfaces* sdyalog, LOCALP* lp);
        public delegate int BridgeStopDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate int LoadAssemblyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, char* file, int read, char* ebuf, ulong elen);
        public delegate tagGCHANDLE* LoadAssembliesDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* domain, tagGCHANDLE* ac, char* names);
        public delegate tagGCHANDLE* CastDelegate(void* pThis, sTelsalinInterfaces* sdyalog, int code, tagGCHANDLE* type, tagGCHANDLE* handle, LOCALP* args);
        public delegate int DisplayExceptionDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int debug);
        public delegate bool IsNamespaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name);
        public delegate int IsTypeOrNamespaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, char* list);
        public delegate int CompactDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate int ListAllMetaDataDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate int InstallMetaDataForTypeDelegate(void* pThis, sTelsalinInterfaces* sdyalog, char* type);
        public delegate int SameReferenceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* id1, tagGCHANDLE* id2);
        public delegate Pocket* ReadUnicodeFileDelegate(void* pThis, sTelsalinInterfaces* sdyalog, char* filename, int nbytes);
        public delegate tagGCHANDLE* DupHandleDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate int InSysErrorDelegate(void* pThis, sTelsalinInterfaces* sdyalog, int code, int err);
        public delegate int BreakDelegate(void* pThis, sTelsalinInterfaces* sdyalog, char* str);
        public delegate int SortRefArrayDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE** handles, ulong len, int up);
        public delegate int InUseDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate tagGCHANDLE* NewWorkspaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagDYALOGWORKSPACEINFO* info, long ptrs);
        public delegate int EmitFunctionDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* Fn);
        public delegate int EmitFieldDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP *fld, ulong flags);
        public delegate int EmitEventDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* event_);
        public delegate int RaiseEventDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args);
        public delegate int GetEventArgsDelegate(void* pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE* handle, char* name, LOCALP* args, tagGCHANDLE** iargs, tagGCHANDLE** imethod);
        public delegate tagGCHANDLE* NewNamespaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog,
            tagGCHANDLE* hws, tagGCHANDLE* hns, LOCALP* Class, int id, char* name, char* base_, char* ints, 
            char* file, tagGCHANDLE* asms, int dbg);
        public delegate tagGCHANDLE* FinalizeWorkspaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit, char* name, char* resource, char* wsid);
        public delegate int FinalizeNamespaceDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit);
        public delegate void EmitDestroyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* hEmit);
        public delegate tagGCHANDLE* EnumeratorCreateDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate int EnumeratorGetNextDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP *lp);
        public delegate int EnumeratorGetAllDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp);
        public delegate int _SyncDelegate(void* pThis, sTelsalinInterfaces* sdyalog, void* s);
        public delegate tagGCHANDLE* GetBaseImplementationDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type);
        public delegate int ClearAppDomainDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate Pocket* GetNthStackSectionDelegate(void* pThis, sTelsalinInterfaces* sdyalog, int n);
        public delegate Pocket *delObjectToPockDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, int destroy);
        public delegate int FindMethodMatchDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl);
        public delegate int FindBaseConstructorMatchDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl);
        public delegate int FindPropMatchDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl);
        public delegate int CreateNetThreadDelegate(void* pThis, sTelsalinInterfaces* sdyalog, void *  map);
        public delegate int AbortNetThreadDelegate(void* pThis, sTelsalinInterfaces* sdyalog, void* map, int del);
        public delegate int RemoveAllEventsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* events);
        public delegate long GetControlHandleDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle);
        public delegate Pocket* SenseSearchDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* quns, char* cp);
        public delegate Pocket* GetMembersDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, int classes, int NonPublic, char* cp);
        public delegate int GetDefaultPropertyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp);
        public delegate int SetDefaultPropertyDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp);
        public delegate tagGCHANDLE* FindNetDefaultPropDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, uint* fnsyn);
        public delegate tagGCHANDLE* GetMyTypeDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ptype, tagGCHANDLE* ac, char* name);
        public delegate int GetClassTreeDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP *rslt);
        public delegate uint GetMemberFlagsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, ulong len);
        public delegate uint FindOverrideTargetsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, tagGCHANDLE* asms, LOCALP* Fn);
        public delegate int CheckThreadAbortDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate bool ClassImplementsMemberDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* cType, tagGCHANDLE* iType, char* name, ulong n_len);
        public delegate tagGCHANDLE* NetControlLoadDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, LOCALP* args, tagGCHANDLE** Inner);
        public delegate int NetControlGetIUnknownDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, IUnknown** ptr);
        public delegate int SetDataTableContentsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags);
        public delegate int GetDataTableContentsDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags);
        public delegate int NewDataBoundHandlerDelegate(void* pThis, sTelsalinInterfaces *sdyalog, DATA_HANDLER_INFO* info);
        public delegate int DataBoundSendChangedDelegate(void* pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE *handler, DATA_HANDLER_UPDATE* info);
        public delegate int GetMethodDisplayFormDelegate(void* pThis, sTelsalinInterfaces *sdyalog, GetMethodDisplayFormArgs* args);
        public delegate tagGCHANDLE* GetAppDomainHandleDelegate(void* pThis, sTelsalinInterfaces* sdyalog);
        public delegate int CallDisposeDelegate(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE **handles, ulong n);
    };

    /// <summary>
    /// Keeping the struct in a static field keeps its delegates reachable. The garbage collector
    /// cannot then reclaim them while native code still calls through the function pointers made
    /// from them.
    /// </summary>
    static global::tagDelegates Fns;

    /// <summary>
    /// Runs once per AppDomain before any static member is used. The table is built first, and the
    /// unload handler is attached after it.
    /// </summary>
    static AppDomainThunksImplementation() {
        InternalSetThunks();

        AppDomain cd = AppDomain.CurrentDomain;
        // Hooks unload_domain so the namespace disposers run and the table's first slot is zeroed
        // when this domain unloads.
        cd.DomainUnload += unload_domain;
    }

    //
    //  InternalSetThunks - fills the table of entry points (tagDelegates of
    //  bridge.cs) with the thunk of each name, keeps the delegates alive in Fns
    //  and hands the table, copied to unmanaged memory, on through Thunks.
    //
    unsafe static void InternalSetThunks() {
        // Built on the stack, then both stored and marshalled. Assigning a method group to each
        // field creates one delegate per thunk.
        global::tagDelegates f = new global::tagDelegates();
        f.Load = Load;
        f.NameIsEvent = NameIsEvent;
        f.GetTypeFlags = GetTypeFlags;
        f.GetTypeBuilder = GetTypeBuilder;
        f.IsMember = IsMember;
        f.IsInterfaceMethod = IsInterfaceMethod;
        f.Destroy = Destroy;
        f.GetDesc = GetDesc;
        f.GetProperty = GetProperty;
        f.SetProperty = SetProperty;
        f.SetEventHandler = SetEventHandler;
        f.SetEventHandlerWeak = SetEventHandlerWeak;
        f.GetEventHandler = GetEventHandler;
        f.GetField = GetField;
        f.SetField = SetField;
        f.IsType = IsType;
        f.IsNamespace = IsNamespace;
        f.IsTypeOrNamespace = IsTypeOrNamespace;
        f.NewWorkspace = NewWorkspace;
        f.NewNamespace = NewNamespace;
        f.EmitFunction = EmitFunction;
        f.EmitField = EmitField;
        f.EmitEvent = EmitEvent;
        f.RaiseEvent = RaiseEvent;
        f.GetEventArgs = GetEventArgs;
        f.FinalizeNamespace = FinalizeNamespace;
        f.FinalizeWorkspace = FinalizeWorkspace;
        f.CreateTelsalinException = CreateTelsalinException;
        f.CreateException = CreateException;
        f.CallBaseConstructor = CallBaseConstructor;
        f.GetMethodDisplayForm = GetMethodDisplayForm;
        f.ExecuteMethod = ExecuteMethod;
        f.BridgeStop = BridgeStop;
        f.LoadAssembly = LoadAssembly;
        f.LoadAssemblies = LoadAssemblies;
        f.Cast = Cast;
        f.Compact = Compact;
        f.ListAllMetaData = ListAllMetaData;
        f.InstallMetaDataForType = InstallMetaDataForType;
        f.InUse = InUse;
        f.DisplayException = DisplayException;
        f.SameReference = SameReference;
        f.ReadUnicodeFile = ReadUnicodeFile;
        f.DupHandle = DupHandle;
        f._Sync = _Sync;
        f._ToString = _ToString;
        f.InSysError = InSysError;
        f.Break = Break;
        f.GetConstructors = GetConstructors;
        f.SortRefArray = SortRefArray;
        f.EmitDestroy = EmitDestroy;
        f.EnumeratorCreate = EnumeratorCreate;
        f.EnumeratorGetNext = EnumeratorGetNext;
        f.EnumeratorGetAll = EnumeratorGetAll;
        f.GetBaseImplementation = GetBaseImplementation;
        f.ClearAppDomain = ClearAppDomain;
        f.GetNthStackSection = GetNthStackSection;
        f.delObjectToPock = delObjectToPock;
        f.FindMethodMatch = FindMethodMatch;
        f.FindBaseConstructorMatch = FindBaseConstructorMatch;
        f.FindPropMatch = FindPropMatch;
        f.CreateNetThread = CreateNetThread;
        f.AbortNetThread = AbortNetThread;
        f.SetThunks = SetThunks;
        f.ExitApplication = ExitApplication;
        f.RemoveAllEvents = RemoveAllEvents;
        f.GetControlHandle = GetControlHandle;
        f.GetMembers = GetMembers;
        f.GetDefaultProperty = GetDefaultProperty;
        f.SetDefaultProperty = SetDefaultProperty;
        f.FindNetDefaultProp = FindNetDefaultProp;
        f.GetMyType = GetMyType;
        f.GetClassTree = GetClassTree;
        f.GetMemberFlags = GetMemberFlags;
        f.FindOverrideTargets = FindOverrideTargets;
        f.CheckThreadAbort = CheckThreadAbort;
        f.ClassImplementsMember = ClassImplementsMember;
        f.NetControlLoad = NetControlLoad;
        f.NetControlGetIUnknown = NetControlGetIUnknown;
        f.SetDataTableContents = SetDataTableContents;
        f.GetDataTableContents = GetDataTableContents;
        f.SenseSearch = SenseSearch;
        f.NewDataBoundHandler = NewDataBoundHandler;
        f.DataBoundSendChanged = DataBoundSendChanged;
        f.GetAppDomainHandle = GetAppDomainHandle;
        f.CallDispose = CallDispose;
        f.DumpObjectsToPocket = DumpObjectsToPocket;
        // Fns gets a copy of the struct, but the copy refers to the same delegate objects that are
        // marshalled below, so those delegates stay alive.
        Fns = f;
        // Allocates exactly the marshalled size of the struct. StructureToPtr turns each delegate
        // field into a native function pointer.
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(global::tagDelegates)));
        // fDeleteOld is false because the block was just allocated and holds no earlier structure
        // to free.
        Marshal.StructureToPtr(f, p, false);
        // The address is kept as a long for native callers to read through GetThunksAndStick;
        // unload_domain writes through this same address.
        Thunks = (long)p;
    }

    //
    // ExitApplication - terminates the process with the given exit code.
    // 
    unsafe static int ExitApplication(void* pThis, sTelsalinInterfaces* sdyalog, int n) {
        // In normal operation Environment.Exit ends the process without returning. The return 0
        // exists only to satisfy the int signature.
        Environment.Exit(n);
        return 0;
    }

    //
    //  RemoveAllEvents - remove events from a control as some controls use
    //  these events for other purposes.
    //
    unsafe static int RemoveAllEvents(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* events) {
        object o = Module1.GetSavedObject(handle);
        // A saved object of any other type arrives as null through as. The thunk reports 1
        // whatever _RemoveAllEvents does.
        Hashtable h = Module1.GetSavedObject(events) as Hashtable;
        Module1._RemoveAllEvents(o, h);
        return 1;
    }

    //
    //  GetControlHandle - used when interfacing to a control which is derived
    //  from System.Windows.Forms.Control, i.e. it has a property Handle.
    //
    unsafe static long GetControlHandle(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle) {
        // The long result is whatever WinFormsGetControlHandle gives for the saved object.
        return Module1.WinFormsGetControlHandle(Module1.GetSavedObject(handle));
    }

    //
    //  SenseSearch - search the members of a type for matches.
    //
    unsafe static Pocket* SenseSearch(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* quns, char* cp) {
        // The assembly-cache handle and both native strings go on as raw pointers; no conversion
        // happens here.
        return Module1._SenseSearch(sdyalog, ac, quns, cp);
    }

    unsafe static Pocket* GetMembers(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, int classes, int NonPublic, char* cp) {
        // classes and NonPublic are int switches forwarded as given; the member list comes back as
        // a Pocket pointer.
        return Module1._GetMembers(sdyalog, handle, type, classes, NonPublic, cp);
    }

    unsafe static int GetDefaultProperty(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp) {
        object o = Module1.GetSavedObject(handle);
        // Resolves the object and type the same way IsMember does, before Module1 reads the
        // default property.
        Type t = Module1.GetSavedType(o, type);
        Module1._GetDefaultProperty(sdyalog, o, t, lp);
        // Always returns 0, so success or failure is not reported through the return value.
        return 0;
    }

    unsafe static int SetDefaultProperty(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp) {
        object o = Module1.GetSavedObject(handle);
        // Same resolution as GetDefaultProperty. The return is again a constant 0.
        Type t = Module1.GetSavedType(o, type);
        Module1._SetDefaultProperty(sdyalog, o, t, lp);
        return 0;
    }

    unsafe static tagGCHANDLE* FindNetDefaultProp(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, uint* fnsyn) {
        // The type comes from the saved object combined with the optional type handle. Only the
        // type and fnsyn reach Module1, not the object.
        Type t = Module1.GetSavedType(Module1.GetSavedObject(handle), type);
        return Module1._FindNetDefaultProp(sdyalog, t, fnsyn);
    }

    unsafe static tagGCHANDLE* GetMyType(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* ptype, tagGCHANDLE* ac, char* name) {
        // ptype, ac and name go through unresolved; Module1 returns the type handle.
        return Module1._GetMyType(sdyalog, ptype, ac, name);
    }

    unsafe static int GetClassTree(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* rslt) {
        return Module1._GetClassTree(sdyalog, handle, type, rslt);
    }

    unsafe static uint GetMemberFlags(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, char* name, ulong len) {
        return Module1._GetMemberFlags(handle, name, len);
    }

    unsafe static uint FindOverrideTargets(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, tagGCHANDLE* asms, LOCALP* Fn) {
        // The uint from _FindOverrideTargets is returned to the native side as is.
        return Module1._FindOverrideTargets(sdyalog, type, asms, Fn);
    }

    unsafe static int CheckThreadAbort(void* pThis, sTelsalinInterfaces* sdyalog) {
        // Always returns 0; no thread state is inspected here.
        return 0;
    }

    unsafe static bool ClassImplementsMember(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* cType, tagGCHANDLE* iType, char* name, ulong n_len) {
        // Module1 returns an int, and any nonzero value becomes true. The bool is then marshalled
        // to native code as a four-byte BOOL.
        return Module1._ClassImplementsMember(cType, iType, name, n_len) != 0;
    }

    unsafe static tagGCHANDLE* NetControlLoad(void *pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE* ac, char *name, LOCALP *args, tagGCHANDLE** Inner) {
        // Inner is an out-pointer that _NetControlLoad can write to; the thunk itself only
        // forwards it.
        return Module1._NetControlLoad(sdyalog, ac, name, args, Inner);
    }

    unsafe static int NetControlGetIUnknown(void *pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE* handle, IUnknown **ptr) {
        // The IUnknown out-pointer is passed straight to Module1, which fills or leaves it.
        return Module1._NetControlGetIUnknown(sdyalog, handle, ptr);
    }

    unsafe static int SetDataTableContents(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP *flags) {
        // SetDataTableContents and GetDataTableContents have the same shape and differ only in the
        // Module1 method they call.
        return Module1._SetDataTableContents(sdyalog, handle, data, flags);
    }

    unsafe static int GetDataTableContents(void* pThis, sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP *flags) {
        return Module1._GetDataTableContents(sdyalog, handle, data, flags);
    }

    unsafe static int NewDataBoundHandler(void *pThis, sTelsalinInterfaces *sdyalog, DATA_HANDLER_INFO *info) {
        // The handler description block goes on untouched, and its int result is returned.
        return Module1._NewDataBoundHandler(sdyalog, info);
    }

    unsafe static int DataBoundSendChanged(void *pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE *handler, DATA_HANDLER_UPDATE *info) {
        // handler is the handle of a data-bound handler, and info describes the change to send;
        // both are passed through.
        return Module1._DataBoundSendChanged(sdyalog, handler, info);
    }

    unsafe static int GetMethodDisplayForm(void *pThis, sTelsalinInterfaces *sdyalog, GetMethodDisplayFormArgs* args) {
        return Module1._GetMethodDisplayForm(sdyalog, args);
    }

    unsafe static tagGCHANDLE* GetAppDomainHandle(void *pThis, sTelsalinInterfaces *sdyalog) {
        // Returns a saved handle to the AppDomain running this code, the same domain whose unload
        // runs unload_domain.
        return Module1.SaveObject(AppDomain.CurrentDomain);
    }

    unsafe static int CallDispose(void *pThis, sTelsalinInterfaces *sdyalog, tagGCHANDLE** handles, ulong n) {
        // n is the count of entries in handles, passed with the array to _CallDispose.
        return Module1._CallDispose(sdyalog, handles, n);
    }
}
