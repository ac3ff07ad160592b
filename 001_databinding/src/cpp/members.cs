using System;


//
//  Inspect types and members (job 6).
//
static unsafe partial class Module1 {
    const string MembersIssue = "issue 5: Inspect types and members";

    public static int _IsMember(Type t, object o, char* name, int* fnsyn, tagGCHANDLE** list, int flags) { throw new NotImplementedException(MembersIssue); }
    public static int _IsEvent(Type t, char* name) { throw new NotImplementedException(MembersIssue); }
    public static uint _GetMemberFlags(tagGCHANDLE* handle, char* name, ulong len) { throw new NotImplementedException(MembersIssue); }
    public static Pocket* _GetMembers(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, int classes, int NonPublic, char* cp) { throw new NotImplementedException(MembersIssue); }
    public static int _GetClassTree(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* rslt) { throw new NotImplementedException(MembersIssue); }
    public static int _ClassImplementsMember(tagGCHANDLE* cType, tagGCHANDLE* iType, char* name, ulong n_len) { throw new NotImplementedException(MembersIssue); }
    public static uint _FindOverrideTargets(sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, tagGCHANDLE* asms, LOCALP* Fn) { throw new NotImplementedException(MembersIssue); }
    public static tagGCHANDLE* _GetBaseImplementation(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type) { throw new NotImplementedException(MembersIssue); }
    public static int _GetDesc(tagGCHANDLE* handle, tagGCHANDLE* type, char* cp, int len, int full) { throw new NotImplementedException(MembersIssue); }
    public static int _GetMethodDisplayForm(sTelsalinInterfaces* sdyalog, GetMethodDisplayFormArgs* args) { throw new NotImplementedException(MembersIssue); }
}
