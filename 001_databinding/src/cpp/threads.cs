using System;


//
//  Interpreter threads and .NET controls on APL forms (jobs 11 and 12).
//
static unsafe partial class Module1 {
    const string ControlsIssue = "issue 9: Interpreter threads and .NET controls on APL forms";

    public static int _CreateNetThread(sTelsalinInterfaces* sdyalog, void* map) { throw new NotImplementedException(ControlsIssue); }
    public static int _AbortNetThread(void* map, int del) { throw new NotImplementedException(ControlsIssue); }
    public static tagGCHANDLE* _NetControlLoad(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, LOCALP* args, tagGCHANDLE** Inner) { throw new NotImplementedException(ControlsIssue); }
    public static int _NetControlGetIUnknown(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, IUnknown** ptr) { throw new NotImplementedException(ControlsIssue); }
    public static long WinFormsGetControlHandle(object o) { throw new NotImplementedException(ControlsIssue); }
    public static void WinForms_Init() { throw new NotImplementedException(ControlsIssue); }
}
