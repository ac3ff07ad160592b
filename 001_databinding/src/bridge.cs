/*
 * Declares the managed shapes that a native host and this .NET code share across an unmanaged
 * boundary: a struct of interface pointers, a table of callback delegates, several fixed-size
 * opaque structs and the delegate signatures behind that table. Every signature except four takes
 * an untyped context pointer first and a pointer to sTelsalinInterfaces second. Objects cross as
 * tagGCHANDLE pointers, values as LOCALP or Pocket pointers, and text as C# char pointers, which
 * address 16-bit UTF-16 units. Nothing here runs logic, so any edit must keep each layout and
 * signature byte-for-byte in step with what the native side reads.
 */
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Resources;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Principal;
using System.Data.SqlClient;


/// <summary>
/// Seven raw pointers in declaration order: 56 bytes in a 64-bit process, 28 in a 32-bit one. The
/// struct must be unsafe because its fields are pointers. Most delegates below receive it by
/// pointer as their second argument, so adding, removing or reordering a field shifts the offsets
/// every callee sees.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
unsafe public struct sTelsalinInterfaces {
	public IDYALOG* telsalin;
	public IDYALOGOBJECTS *objects;
	public IDYALOGMEMORYMANAGER *memory;
	public IDYALOGTRANSLATE *trans;
	public IDYALOGSYNC *sync;
	public IDYALOGMETADATA *meta;
	/// <summary>
	/// The pointer's target type is the Win32 critical-section structure; this struct only carries
	/// its address and does not lock or unlock it.
	/// </summary>
	public _RTL_CRITICAL_SECTION *semap;
}

/// <summary>
/// Sequential layout ties each delegate field to a fixed slot. When the struct is marshaled, each
/// field becomes one pointer-sized function pointer, giving 96 slots, or 768 bytes in a 64-bit
/// process. Inserting, removing or reordering a field moves every later slot. A function pointer
/// made from a delegate stays valid only while that delegate instance is still reachable from
/// managed code.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagDelegates {
	public del_GetBridgeInfo GetBridgeInfo;
	public del_Load Load;
	public del_NameIsEvent NameIsEvent;
	public del_GetTypeFlags GetTypeFlags;
	public del_GetTypeBuilder GetTypeBuilder;
	public del_IsMember IsMember;
	public del_IsInterfaceMethod IsInterfaceMethod;
	public del_Destroy Destroy;
	public del_GetDesc GetDesc;
	public del_GetProperty GetProperty;
	public del_SetProperty SetProperty;
	public del_SetEventHandler SetEventHandler;
	public del_SetEventHandlerWeak SetEventHandlerWeak;
	public del_GetEventHandler GetEventHandler;
	public del_GetField GetField;
	public del_SetField SetField;
	public del_IsType IsType;
	public del_IsNamespace IsNamespace;
	public del_IsTypeOrNamespace IsTypeOrNamespace;
	public del_NewWorkspace NewWorkspace;
	public del_NewNamespace NewNamespace;
	public del_EmitFunction EmitFunction;
	public del_EmitField EmitField;
	public del_EmitEvent EmitEvent;
	public del_RaiseEvent RaiseEvent;
	public del_GetEventArgs GetEventArgs;
	public del_FinalizeNamespace FinalizeNamespace;
	public del_FinalizeWorkspace FinalizeWorkspace;
	public del_CreateTelsalinException CreateTelsalinException;
	public del_CreateException CreateException;
	public del_CallBaseConstructor CallBaseConstructor;
	public del_GetMethodDisplayForm GetMethodDisplayForm;
	public del_ExecuteMethod ExecuteMethod;
	public del_BridgeStop BridgeStop;
	public del_LoadAssembly LoadAssembly;
	public del_LoadAssemblies LoadAssemblies;
	public del_Cast Cast;
	public del_Compact Compact;
	public del_ListAllMetaData ListAllMetaData;
	public del_InstallMetaDataForType InstallMetaDataForType;
	public del_InUse InUse;
	public del_DisplayException DisplayException;
	public del_GetExceptionMessage GetExceptionMessage;
	public del_SameReference SameReference;
	public del_GetTypeOf GetTypeOf;
	public del_ReadUnicodeFile ReadUnicodeFile;
	public del_DupHandle DupHandle;
	public del__Sync _Sync;
	public del__ToString _ToString;
	public del_InSysError InSysError;
	public del_Break Break;
	public del_GetConstructors GetConstructors;
	public del_SortRefArray SortRefArray;
	public del_EmitDestroy EmitDestroy;
	public del_EnumeratorCreate EnumeratorCreate;
	public del_EnumeratorGetNext EnumeratorGetNext;
	public del_EnumeratorGetAll EnumeratorGetAll;
	public del_RunOperator RunOperator;
	public del_RunmOperator RunmOperator;
	public del_GetBaseImplementation GetBaseImplementation;
	public del_ClearAppDomain ClearAppDomain;
	public del_GetNthStackSection GetNthStackSection;
	public del_delObjectToPock delObjectToPock;
	public del_FindMethodMatch FindMethodMatch;
	public del_FindBaseConstructorMatch FindBaseConstructorMatch;
	public del_FindPropMatch FindPropMatch;
	public del_delPockToType delPockToType;
	public del_delPockToTypes delPockToTypes;
	public del_CreateNetThread CreateNetThread;
	public del_AbortNetThread AbortNetThread;
	public del_SetThunks SetThunks;
	public del_ExitApplication ExitApplication;
	public del_RemoveAllEvents RemoveAllEvents;
	public del_GetControlHandle GetControlHandle;
	public del_GetMembers GetMembers;
	public del_GetDefaultProperty GetDefaultProperty;
	public del_SetDefaultProperty SetDefaultProperty;
	public del_FindNetDefaultProp FindNetDefaultProp;
	public del_GetMyType GetMyType;
	public del_GetClassTree GetClassTree;
	public del_GetMemberFlags GetMemberFlags;
	public del_FindOverrideTargets FindOverrideTargets;
	public del_CheckThreadAbort CheckThreadAbort;
	public del_SetUnicodeTable SetUnicodeTable;
	public del_ClassImplementsMember ClassImplementsMember;
	public del_NetControlLoad NetControlLoad;
	public del_NetControlGetIUnknown NetControlGetIUnknown;
	public del_SetDataTableContents SetDataTableContents;
	public del_GetDataTableContents GetDataTableContents;
	public del_SenseSearch SenseSearch;
	public del_CreateTypedDelegate CreateTypedDelegate;
	public del_NewDataBoundHandler NewDataBoundHandler;
	public del_DataBoundSendChanged DataBoundSendChanged;
	public del_GetAppDomainHandle GetAppDomainHandle;
	public del_CallDispose CallDispose;
	public del_DumpObjectsToPocket DumpObjectsToPocket;
};

/// <summary>
/// Size fixes the block at 368 bytes, whatever its declared member. Managed code never reads into
/// it. FindMethodMatch, FindBaseConstructorMatch and FindPropMatch only pass it by pointer, so here
/// only its size has to agree with the native side.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 368)]
internal struct tagNET_FROM_APL {
	/// <summary>
	/// The one private long gives the struct a member and 8-byte alignment; the Size attribute pads
	/// the remaining bytes, for example 360 of the 368 above.
	/// </summary>
	private long data;
};

/// <summary>
/// 24 bytes matches the Win32 DISPPARAMS layout in a 64-bit process: two pointers followed by two
/// 32-bit counts.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct tagDISPPARAMS {
	private long data;
}

/// <summary>
/// 48 bytes matches the Win32 MSG layout in a 64-bit process. Managed code sees no fields, only a
/// block of that length.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct tagMSG {
	private long data;
}

/// <summary>
/// Opaque 48-byte block. Its contents are not declared, so managed code can copy it or point at it
/// but not inspect it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct stat {
	private long data;
};

/// <summary>
/// Unlike the other sized structs, these fields are readable. In a 64-bit process the five pointers
/// take 40 bytes and the three ints 12, which totals 52. Size rounds this to 56, matching 8-byte
/// alignment. In a 32-bit process the fields need only 32 bytes, but Size still forces 56.
/// NewWorkspace receives it by pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal unsafe struct tagDYALOGWORKSPACEINFO {
	public Pocket* VerInfoVal;
	public char* KeyFile;
	public char* Name;
	public char* File;
	public char* CommandLine;
	/// <summary>
	/// Flags, Debug and Isolation are 32-bit ints packed straight after the pointers;
	/// NewWorkspace's separate flags argument is a 64-bit long.
	/// </summary>
	public int Flags;
	public int Debug;
	public int Isolation;
}

/// <summary>
/// 64 bytes matches the Win32 EXCEPINFO layout in a 64-bit process, including padding after its
/// 16-bit codes and its 32-bit fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct tagEXCEPINFO {
	private long data;
}

/// <summary>
/// 56 bytes matches the Win32 ACTCTXW layout in a 64-bit process. As with the other opaque structs,
/// only the length is declared.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct tagACTCTXW {
	private long data;
}

/// <summary>
/// Objects cross the boundary as pointers to this 64-byte block, never by value. A tagGCHANDLE**
/// appears either with a count, as an array in CallDispose and SortRefArray, or alone, as in
/// IsType, GetEventArgs and NetControlLoad.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct tagGCHANDLE {
	private long data;
}

/// <summary>
/// None of these delegates carries an UnmanagedFunctionPointer attribute, so marshaled pointers use
/// the platform's default calling convention. Marshaling does not check a signature against the
/// native caller; a wrong parameter width or order corrupts the call silently. Each parameter must
/// keep its exact width, for example int versus ulong versus long.
/// </summary>
internal unsafe delegate int del_AbortNetThread(void* pThis, sTelsalinInterfaces* interfaces, void* map, int del);
internal unsafe delegate int del_Break(void* pThis, sTelsalinInterfaces* interfaces, char* str);
internal unsafe delegate int del_BridgeStop(void* pThis, sTelsalinInterfaces* interfaces);
internal unsafe delegate int del_CallBaseConstructor(void* pThis, sTelsalinInterfaces* interfaces, ExecuteMethodArgs* args);
/// <summary>
/// Passes an array of handle pointers plus its element count n as a 64-bit unsigned value; the
/// callee gets no other length information.
/// </summary>
internal unsafe delegate int del_CallDispose(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE** handles, ulong n);
internal unsafe delegate tagGCHANDLE* del_Cast(void* pThis, sTelsalinInterfaces* interfaces, int code, tagGCHANDLE* type, tagGCHANDLE* handle, LOCALP* args);
internal unsafe delegate int del_CheckThreadAbort(void* pThis, sTelsalinInterfaces* interfaces);
/// <summary>
/// The return is marshaled as a single byte rather than the default 4-byte Win32 BOOL, so the
/// native side must read only one byte.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal unsafe delegate bool del_ClassImplementsMember(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* cType, tagGCHANDLE* iType, char* name, ulong n_len);
internal unsafe delegate int del_ClearAppDomain(void* pThis, sTelsalinInterfaces* interfaces);
internal unsafe delegate int del_Compact(void* pThis, sTelsalinInterfaces* interfaces);
internal unsafe delegate tagGCHANDLE* del_CreateException(void* pThis, sTelsalinInterfaces* interfaces, LOCALP* lp);
internal unsafe delegate int del_CreateNetThread(void* pThis, sTelsalinInterfaces* interfaces, void* map);
internal unsafe delegate tagGCHANDLE* del_CreateTelsalinException(void* pThis, sTelsalinInterfaces* interfaces, int error, char* msg, char* stack, char* source);
/// <summary>
/// Takes no arguments and returns nothing, unlike most entries, yet still fills its own slot in
/// tagDelegates; GetBridgeInfo and GetExceptionMessage share this shape.
/// </summary>
internal delegate void del_CreateTypedDelegate();
internal unsafe delegate int del_DataBoundSendChanged(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handler, DATA_HANDLER_UPDATE* info);
internal unsafe delegate int del_Destroy(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate int del_DisplayException(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, int debug);
internal unsafe delegate int del_DumpObjectsToPocket(void* pThis, sTelsalinInterfaces* interfaces, LOCALP* lp);
internal unsafe delegate tagGCHANDLE* del_DupHandle(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate void del_EmitDestroy(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* hEmit);
internal unsafe delegate int del_EmitEvent(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* event_);
internal unsafe delegate int del_EmitField(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* fld, ulong flags);
internal unsafe delegate int del_EmitFunction(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* Fn);
internal unsafe delegate tagGCHANDLE* del_EnumeratorCreate(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate int del_EnumeratorGetAll(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, LOCALP* lp);
internal unsafe delegate int del_EnumeratorGetNext(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, LOCALP* lp);
internal unsafe delegate int del_ExecuteMethod(void* pThis, sTelsalinInterfaces* interfaces, ExecuteMethodArgs* args);
internal unsafe delegate int del_ExitApplication(void* pThis, sTelsalinInterfaces* interfaces, int n);
internal unsafe delegate int del_FinalizeNamespace(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* hEmit);
internal unsafe delegate tagGCHANDLE* del_FinalizeWorkspace(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* hEmit, char* name, char* resource, char* wsid);
internal unsafe delegate int del_FindBaseConstructorMatch(void* pThis, sTelsalinInterfaces* interfaces, tagNET_FROM_APL* from_apl);
internal unsafe delegate int del_FindMethodMatch(void* pThis, sTelsalinInterfaces* interfaces, tagNET_FROM_APL* from_apl);
internal unsafe delegate tagGCHANDLE* del_FindNetDefaultProp(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, uint* fnsyn);
internal unsafe delegate uint del_FindOverrideTargets(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* type, tagGCHANDLE* asms, LOCALP* Fn);
internal unsafe delegate int del_FindPropMatch(void* pThis, sTelsalinInterfaces* interfaces, tagNET_FROM_APL* from_apl);
internal unsafe delegate tagGCHANDLE* del_GetAppDomainHandle(void* pThis, sTelsalinInterfaces* interfaces);
internal unsafe delegate tagGCHANDLE* del_GetBaseImplementation(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type);
internal delegate void del_GetBridgeInfo();
internal unsafe delegate int del_GetClassTree(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* rslt);
internal unsafe delegate tagGCHANDLE* del_GetConstructors(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* type, int* flags);
/// <summary>
/// Returns a 64-bit long even in a 32-bit process, so the value keeps the same width on both sides.
/// </summary>
internal unsafe delegate long del_GetControlHandle(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate int del_GetDataTableContents(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags);
internal unsafe delegate int del_GetDefaultProperty(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp);
/// <summary>
/// The text pointer cp and the int len travel together, so the callee has an explicit length for
/// that text.
/// </summary>
internal unsafe delegate int del_GetDesc(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, char* cp, int len, int full);
internal unsafe delegate int del_GetEventArgs(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* name, LOCALP* args, tagGCHANDLE** iargs, tagGCHANDLE** imethod);
internal unsafe delegate int del_GetEventHandler(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, int idx, tagGCHANDLE* events, char* name);
internal delegate void del_GetExceptionMessage();
internal unsafe delegate int del_GetField(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args);
/// <summary>
/// The name arrives with a separate 64-bit length, as in ClassImplementsMember; the two must stay
/// consistent on the calling side.
/// </summary>
internal unsafe delegate uint del_GetMemberFlags(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* name, ulong len);
internal unsafe delegate Pocket* del_GetMembers(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, int classes, int NonPublic, char* cp);
internal unsafe delegate int del_GetMethodDisplayForm(void* pThis, sTelsalinInterfaces* interfaces, GetMethodDisplayFormArgs* args);
internal unsafe delegate tagGCHANDLE* del_GetMyType(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* ptype, tagGCHANDLE* ac, char* name);
internal unsafe delegate Pocket* del_GetNthStackSection(void* pThis, sTelsalinInterfaces* interfaces, int n);
internal unsafe delegate int del_GetProperty(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args);
internal unsafe delegate tagGCHANDLE* del_GetTypeBuilder(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate uint del_GetTypeFlags(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate tagGCHANDLE* del_GetTypeOf(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* name);
internal unsafe delegate int del_InSysError(void* pThis, sTelsalinInterfaces* interfaces, int kind, int bit);
internal unsafe delegate int del_InUse(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle);
internal unsafe delegate int del_InstallMetaDataForType(void* pThis, sTelsalinInterfaces* interfaces, char* typeName);
internal unsafe delegate int del_IsInterfaceMethod(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* name);
/// <summary>
/// The int pointer lets the callee write a kind value back. size accompanies the memberHandles
/// array of handle pointers.
/// </summary>
internal unsafe delegate int del_IsMember(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* nspace, tagGCHANDLE* target, char* name, int* kind, tagGCHANDLE** memberHandles, int size);
/// <summary>
/// As with ClassImplementsMember, the bool crosses as one byte.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal unsafe delegate bool del_IsNamespace(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* nspace, char* name);
internal unsafe delegate int del_IsType(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* nspace, char* name, tagGCHANDLE** typeHandle);
internal unsafe delegate int del_IsTypeOrNamespace(void* pThis, sTelsalinInterfaces* interfaces, char* name);
internal unsafe delegate int del_ListAllMetaData(void* pThis, sTelsalinInterfaces* interfaces);
internal unsafe delegate tagGCHANDLE* del_Load(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* array, char* className, tagGCHANDLE* copyList, LOCALP* result);
internal unsafe delegate tagGCHANDLE* del_LoadAssemblies(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* array, char* className);
/// <summary>
/// allowThunking is a 64-bit unsigned integer, not a bool, so the native side must pass a full
/// 8-byte value.
/// </summary>
internal unsafe delegate int del_LoadAssembly(void* pThis, sTelsalinInterfaces* interfaces, char* dllName, int dllResult, char* typeName, ulong allowThunking);
internal unsafe delegate int del_NameIsEvent(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* aplName, char* name);
internal unsafe delegate int del_NetControlGetIUnknown(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, IUnknown** unknown);
internal unsafe delegate tagGCHANDLE* del_NetControlLoad(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* language, LOCALP* result, tagGCHANDLE** control);
internal unsafe delegate int del_NewDataBoundHandler(void* pThis, sTelsalinInterfaces* interfaces, DATA_HANDLER_INFO* handlerInfo);
/// <summary>
/// Twelve positional parameters, several of them untyped char pointers placed side by side.
/// Swapping two of them still compiles on both sides, so their order is checked only by matching
/// this declaration.
/// </summary>
internal unsafe delegate tagGCHANDLE* del_NewNamespace(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* workspace, tagGCHANDLE* parentNamespace, LOCALP* values, int functionCount, char* localFunctions, char* foreignFunctions, char* import, char* firstElement, tagGCHANDLE* cache, int keepNamespace);
/// <summary>
/// The flags argument is a 64-bit long, separate from the 32-bit Flags inside the pointed-to
/// tagDYALOGWORKSPACEINFO.
/// </summary>
internal unsafe delegate tagGCHANDLE* del_NewWorkspace(void* pThis, sTelsalinInterfaces* interfaces, tagDYALOGWORKSPACEINFO* workspaceInfo, long flags);
internal unsafe delegate int del_RaiseEvent(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, char* name, LOCALP* args);
internal unsafe delegate Pocket* del_ReadUnicodeFile(void* pThis, sTelsalinInterfaces* interfaces, char* fileName, int readTokens);
internal unsafe delegate int del_RemoveAllEvents(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* eventHandle);
internal unsafe delegate int del_RunOperator(void* pThis, sTelsalinInterfaces* interfaces, LOCALP* args, tagGCHANDLE* hl, tagGCHANDLE* hr, LOCALP* res, int fn);
internal unsafe delegate int del_RunmOperator(void* pThis, sTelsalinInterfaces* interfaces, LOCALP* args, tagGCHANDLE* hr, int fn);
internal unsafe delegate int del_SameReference(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* first, tagGCHANDLE* second);
internal unsafe delegate Pocket* del_SenseSearch(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* ac, char* quns, char* sp);
internal unsafe delegate int del_SetDataTableContents(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, LOCALP* shape, LOCALP* data);
internal unsafe delegate int del_SetDefaultProperty(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* value);
/// <summary>
/// Token and target are 32-bit ints here, and an argCount follows. The Weak variant below widens
/// both to 64-bit ulong and drops argCount, so the two delegate types are not interchangeable.
/// </summary>
internal unsafe delegate int del_SetEventHandler(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, int hwnd, tagGCHANDLE* memberHandle, int token, int target, char* nspace, char* functionName, int argCount);
internal unsafe delegate int del_SetEventHandlerWeak(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, int hwnd, tagGCHANDLE* memberHandle, ulong token, ulong target, char* nspace, char* functionName);
internal unsafe delegate int del_SetField(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* memberHandle, LOCALP* args);
internal unsafe delegate int del_SetProperty(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* memberHandle, LOCALP* args, int argCount);
/// <summary>
/// The only entry with neither context pointer nor interfaces pointer: it takes one 64-bit integer
/// and nothing else.
/// </summary>
internal delegate void del_SetThunks(long idyalog);
internal unsafe delegate int del_SetUnicodeTable(void* pThis, sTelsalinInterfaces* interfaces, char* table);
/// <summary>
/// The handle array comes with a 64-bit element count, and caseMode is passed through as an int.
/// </summary>
internal unsafe delegate int del_SortRefArray(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE** handle, ulong handleCount, int caseMode);
internal unsafe delegate int del__Sync(void* pThis, sTelsalinInterfaces* interfaces, void* handles);
internal unsafe delegate int del__ToString(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, tagGCHANDLE* toStringHandle, LOCALP* options);
internal unsafe delegate Pocket* del_delObjectToPock(void* pThis, sTelsalinInterfaces* interfaces, tagGCHANDLE* handle, int raise);
/// <summary>
/// del_delPockToType and del_delPockToTypes have identical signatures, but C# delegate types are
/// distinct, so an instance of one cannot be stored in the other's field without wrapping it.
/// </summary>
internal unsafe delegate tagGCHANDLE* del_delPockToType(void* pThis, sTelsalinInterfaces* interfaces, Pocket* pocket, tagGCHANDLE* workspaceName, int raise);
internal unsafe delegate tagGCHANDLE* del_delPockToTypes(void* pThis, sTelsalinInterfaces* interfaces, Pocket* pocket, tagGCHANDLE* workspaceName, int raise);
