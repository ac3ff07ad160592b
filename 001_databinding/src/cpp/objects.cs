using System;


//
//  Create objects, call them, get and set properties and fields (jobs 4 and 5).
//
static unsafe partial class Module1 {
    const string ObjectsIssue = "issue 4: Create .NET objects, call their methods, get and set properties and fields";

    public static tagGCHANDLE* _Load(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, tagGCHANDLE* type, LOCALP* Args, int flags) { throw new NotImplementedException(ObjectsIssue); }
    public static tagGCHANDLE* _GetConstructors(tagGCHANDLE* type, int* flags) { throw new NotImplementedException(ObjectsIssue); }
    public static int _ExecuteMethod(sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) { throw new NotImplementedException(ObjectsIssue); }
    public static int _CallBaseConstructor(sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) { throw new NotImplementedException(ObjectsIssue); }
    public static int _FindMethodMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) { throw new NotImplementedException(ObjectsIssue); }
    public static int _FindBaseConstructorMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) { throw new NotImplementedException(ObjectsIssue); }
    public static int _FindPropMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) { throw new NotImplementedException(ObjectsIssue); }
    public static int _GetProperty(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) { throw new NotImplementedException(ObjectsIssue); }
    public static int _SetProperty(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags, int indexable) { throw new NotImplementedException(ObjectsIssue); }
    public static int _GetField(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) { throw new NotImplementedException(ObjectsIssue); }
    public static int _SetField(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) { throw new NotImplementedException(ObjectsIssue); }
    public static void _GetDefaultProperty(sTelsalinInterfaces* sdyalog, object o, Type t, LOCALP* lp) { throw new NotImplementedException(ObjectsIssue); }
    public static void _SetDefaultProperty(sTelsalinInterfaces* sdyalog, object o, Type t, LOCALP* lp) { throw new NotImplementedException(ObjectsIssue); }
    public static tagGCHANDLE* _FindNetDefaultProp(sTelsalinInterfaces* sdyalog, Type t, uint* fnsyn) { throw new NotImplementedException(ObjectsIssue); }
}
