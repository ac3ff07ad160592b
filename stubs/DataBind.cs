// Stand-in for the interpreter's side of data binding: SyncDoDataBind reads and writes the APL
// data that a DataBoundHandler is bound to (operations 0 to 11 as Handler.cs numbers them).
using System;

static unsafe partial class Module1 {
    const string DataBindIssue = "issue 10: Data binding: .NET controls bound to APL arrays";

    public static int SyncDoDataBind(sTelsalinInterfaces* sdyalog, int op, ref int id, ref int token, string name, int index, int col, Type type, ref object value) {
        throw new NotImplementedException(DataBindIssue);
    }

    public static int SyncDoDataBind(sTelsalinInterfaces* sdyalog, int op, ref int id, ref int token, int row, int* pick, int npick, Type type, ref object value) {
        throw new NotImplementedException(DataBindIssue);
    }
}
