using System;


//
//  Data binding of APL arrays (job 13).
//
static unsafe partial class Module1 {
    const string DataBoundIssue = "issue 10: Data binding: .NET controls bound to APL arrays";

    public static int _NewDataBoundHandler(sTelsalinInterfaces* sdyalog, DATA_HANDLER_INFO* info) { throw new NotImplementedException(DataBoundIssue); }
    public static int _DataBoundSendChanged(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handler, DATA_HANDLER_UPDATE* info) { throw new NotImplementedException(DataBoundIssue); }
}
