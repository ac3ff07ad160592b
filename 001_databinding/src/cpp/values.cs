using System;


//
//  Values and exceptions (jobs 7 and 8).
//
static unsafe partial class Module1 {
    const string ValuesIssue = "issue 6: Values and exceptions: cast, format, sort, enumerate, files, DataTable, errors";

    public static tagGCHANDLE* _Cast(sTelsalinInterfaces* sdyalog, int code, tagGCHANDLE* type, tagGCHANDLE* handle, LOCALP* args) { throw new NotImplementedException(ValuesIssue); }
    public static int __ToString(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp) { throw new NotImplementedException(ValuesIssue); }
    public static int _SortRefArray(sTelsalinInterfaces* sdyalog, tagGCHANDLE** handles, ulong len, int up) { throw new NotImplementedException(ValuesIssue); }
    public static tagGCHANDLE* _EnumeratorCreate(tagGCHANDLE* handle) { throw new NotImplementedException(ValuesIssue); }
    public static int _EnumeratorGetNext(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) { throw new NotImplementedException(ValuesIssue); }
    public static int _EnumeratorGetAll(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) { throw new NotImplementedException(ValuesIssue); }
    public static Pocket* _ReadUnicodeFile(sTelsalinInterfaces* sdyalog, string file, int bytes_to_read) { throw new NotImplementedException(ValuesIssue); }
    public static int _SetDataTableContents(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags) { throw new NotImplementedException(ValuesIssue); }
    public static int _GetDataTableContents(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags) { throw new NotImplementedException(ValuesIssue); }
    public static tagGCHANDLE* _CreateTelsalinException(int error, char* msg, char* stack, char* source) { throw new NotImplementedException(ValuesIssue); }
    public static tagGCHANDLE* _CreateException(LOCALP* lp) { throw new NotImplementedException(ValuesIssue); }
    public static void _InSysError() { throw new NotImplementedException(ValuesIssue); }
    public static Pocket* _GetNthStackSection(sTelsalinInterfaces* sdyalog, int n) { throw new NotImplementedException(ValuesIssue); }

    //
    //  _DisplayException - the exception's message (with debug, all of it and
    //  its stack) written to the session.
    //
    public static void _DisplayException(sTelsalinInterfaces* sdyalog, Exception e, int debug) {
        if (null != e)
            OutputStatusString(sdyalog, 0, 0 != debug ? e.ToString() : e.Message, 4);
    }
}
