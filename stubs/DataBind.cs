// Stand-in for the interpreter's side of data binding: the APL data that handlers are bound to,
// held by id and token (BindAplData: a vector as a List<object>, a namespace as a
// Dictionary<string, object>, a table as a List<object[]> of rows, a nested table in a cell as
// another), and SyncDoDataBind, which reads and writes it (operations as DataBoundHandler.cs numbers them).
using System;
using System.Collections;
using System.Collections.Generic;

static unsafe partial class Module1 {
    static Dictionary<long, object> aplData = new Dictionary<long, object>();

    static object AplData(int id, int token) {
        lock (aplData) return aplData[((long)id << 32) | (uint)token];
    }

    public static void BindAplData(int id, int token, object data) {
        lock (aplData) aplData[((long)id << 32) | (uint)token] = data;
    }

    //
    //  0 get, 1 insert (-1: at the end), 2 remove (-1: the value), 3 set (-1: replace the
    //  whole value), 4 index-of; a namespace's values by name. -1 where nothing is found.
    //
    public static int SyncDoDataBind(sTelsalinInterfaces* sdyalog, int op, ref int id, ref int token, string name, int index, int col, Type type, ref object value) {
        object data = AplData(id, token);
        IDictionary<string, object> ns = data as IDictionary<string, object>;
        IList list = (null != ns ? ns[name] : data) as IList;
        switch (op) {
        case 0:
            value = index < 0 ? (null != ns ? ns[name] : data) : list[index];
            return 0;
        case 1:
            if (index < 0) index = list.Count;
            list.Insert(index, value);
            return index;
        case 2:
            if (index < 0) index = list.IndexOf(value);
            if (index >= 0) list.RemoveAt(index);
            return index;
        case 3:
            if (index >= 0) list[index] = value;
            else if (null != ns) ns[name] = value;
            else {
                list.Clear();
                if (null != value) foreach (object v in (IEnumerable)value) list.Add(v);
                return list.Count;
            }
            return 1;
        case 4:
            return list.IndexOf(value);
        }
        throw new NotSupportedException("SyncDoDataBind operation " + op);
    }

    //
    //  On tables, pick being pairs of (row, column) down to a nested table: 8 get the cell
    //  and 9 set it (pick ends with its pair), 10 remove the row, 11 add it (-1: at the end).
    //
    public static int SyncDoDataBind(sTelsalinInterfaces* sdyalog, int op, ref int id, ref int token, int row, int* pick, int npick, Type type, ref object value) {
        object t = AplData(id, token);
        int path = 8 == op || 9 == op ? npick - 2 : npick;
        for (int k = 0; k < path; k += 2) t = ((List<object[]>)t)[pick[k]][pick[k + 1]];
        List<object[]> rows = (List<object[]>)t;
        switch (op) {
        case 8:
            value = rows[pick[npick - 2]][pick[npick - 1]];
            return 0;
        case 9:
            rows[pick[npick - 2]][pick[npick - 1]] = value;
            return 0;
        case 10:
            rows.RemoveAt(row);
            return 0;
        case 11:
            if (row < 0) row = rows.Count;
            rows.Insert(row, (object[])value);
            return row;
        }
        throw new NotSupportedException("SyncDoDataBind operation " + op);
    }
}
