using System;


//
//  Compile an APL workspace into a .NET assembly (job 10).
//
static unsafe partial class Module1 {
    const string EmitIssue = "issue 8: Compile an APL workspace into a .NET assembly";

    public static tagGCHANDLE* _NewWorkspace(sTelsalinInterfaces* sdyalog, tagDYALOGWORKSPACEINFO* info, long ptrs) { throw new NotImplementedException(EmitIssue); }
    public static tagGCHANDLE* _NewNamespace(tagGCHANDLE* hWS, tagGCHANDLE* hNS, LOCALP* Class, int id, char* name, char* base_, char* ints, char* file, tagGCHANDLE* asms, int dbg) { throw new NotImplementedException(EmitIssue); }
    public static int _EmitFunction(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* Fn) { throw new NotImplementedException(EmitIssue); }
    public static int _EmitField(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* fld, ulong flags) { throw new NotImplementedException(EmitIssue); }
    public static int _EmitEvent(tagGCHANDLE* ws, tagGCHANDLE* ns, LOCALP* event_) { throw new NotImplementedException(EmitIssue); }
    public static int _FinalizeNamespace(tagGCHANDLE* hEmit) { throw new NotImplementedException(EmitIssue); }
    public static tagGCHANDLE* _FinalizeWorkspace(tagGCHANDLE* hEmit, char* name, char* resource, char* wsid) { throw new NotImplementedException(EmitIssue); }
    public static object _GetTypeBuilder(tagGCHANDLE* handle) { throw new NotImplementedException(EmitIssue); }
    public static void _EmitClearAppDomain() { throw new NotImplementedException(EmitIssue); }
}
