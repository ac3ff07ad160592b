using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Telsalin;

//
//  Values and exceptions.
//
static unsafe partial class Module1 {
    //
    //  _Cast - code 0: the APL value in args, 1: the object of handle, as the
    //  type; parsed or converted where it is not already one.
    //
    public static tagGCHANDLE* _Cast(sTelsalinInterfaces* sdyalog, int code, tagGCHANDLE* type, tagGCHANDLE* handle, LOCALP* args) {
        object v = 0 == code ? PockToObject(sdyalog, args->p) : GetSavedObject(handle), r;
        Type t = (Type)GetSavedObject(type);
        // A lossless fit is tried first. Only then does Convert.ChangeType run, which parses
        // strings in the invariant culture ("1.5" is 1.5 whatever the locale) and accepts loss
        // (3.7 to int gives 4).
        if (!ConvertArg(v, t, out r)) {
            try {
                // ChangeType cannot target Nullable<T>, so the underlying type is used instead.
                r = System.Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
            } catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) {
                throw new TelsalinNoConversionException("Cannot convert " + v + " to " + t.FullName);
            }
        }
        return SaveObject(r);
    }

    public static int __ToString(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* lp) {
        lp->p = ObjectToPock(sdyalog, (GetSavedObject(handle) ?? GetSavedObject(type)).ToString());
        return 1;
    }

    //
    //  _SortRefArray - sorts the handles by their objects (up: ascending) with
    //  the type's op_LessThan and op_GreaterThan, else IComparable; 0 where
    //  they cannot be compared.
    //
    public static int _SortRefArray(sTelsalinInterfaces* sdyalog, tagGCHANDLE** handles, ulong len, int up) {
        int n = (int)len;
        // Indices are sorted rather than objects, so each handle moves with its own object.
        object[] refs = new object[n], order = new object[n];
        // The handles are copied first because handles is overwritten in the new order.
        tagGCHANDLE*[] was = new tagGCHANDLE*[n];
        for (int i = 0; i < n; ++i) {
            was[i] = handles[i];
            refs[i] = GetSavedObject(handles[i]);
            order[i] = i;
        }
        if (0 == n) return 1;
        // The type of the first object picks the operators used for all of them.
        Type t = refs[0].GetType();
        MethodInfo lt = t.GetMethod("op_LessThan", new Type[] { t, t }), gt = t.GetMethod("op_GreaterThan", new Type[] { t, t });
        try {
            // Array.Sort wraps an exception from the comparer in InvalidOperationException. The
            // handles are then left as they were, since they are only written after sorting.
            if (null != lt && null != gt) Array.Sort(order, new RefComparer(refs, lt, gt));
            else Array.Sort(order, Comparer<object>.Create((x, y) => Comparer.Default.Compare(refs[(int)x], refs[(int)y])));
        } catch (InvalidOperationException) {
            return 0;
        }
        for (int i = 0; i < n; ++i)
            handles[i] = was[(int)order[0 != up ? i : n - 1 - i]];
        return 1;
    }

    public static tagGCHANDLE* _EnumeratorCreate(tagGCHANDLE* handle) {
        return SaveObject(((IEnumerable)GetSavedObject(handle)).GetEnumerator());
    }

    public static int _EnumeratorGetNext(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) {
        IEnumerator e = (IEnumerator)GetSavedObject(handle);
        // At the end of the enumeration nothing is written to lp.
        if (!e.MoveNext()) return 0;
        lp->p = ObjectToPock(sdyalog, e.Current);
        return 1;
    }

    public static int _EnumeratorGetAll(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* lp) {
        IEnumerator e = (IEnumerator)GetSavedObject(handle);
        List<object> all = new List<object>();
        while (e.MoveNext()) all.Add(e.Current);
        lp->p = ObjectToPock(sdyalog, all.ToArray());
        return all.Count;
    }

    //
    //  _ReadUnicodeFile - the text of at most bytes_to_read bytes of the file
    //  (less than 0: all of it), in the encoding its byte order mark names,
    //  else UTF-8.
    //
    public static Pocket* _ReadUnicodeFile(sTelsalinInterfaces* sdyalog, string file, int bytes_to_read) {
        // The whole file is read and then cut, so a cut can split a multibyte character.
        byte[] bytes = File.ReadAllBytes(file);
        int n = bytes_to_read < 0 ? bytes.Length : Math.Min(bytes.Length, bytes_to_read);
        // A UTF-8, UTF-16 or UTF-32 byte order mark chooses the encoding and is not part of the
        // text.
        using (StreamReader r = new StreamReader(new MemoryStream(bytes, 0, n), new UTF8Encoding(false), true))
            return ObjectToPock(sdyalog, r.ReadToEnd());
    }

    //
    //  _SetDataTableContents - the rows of the matrix in data become the
    //  table's rows (flags 1: after those it has, else in their place);
    //  answers the number of rows.
    //
    public static int _SetDataTableContents(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags) {
        DataTable dt = (DataTable)GetSavedObject(handle);
        object[,] m = (object[,])PockToObject(sdyalog, data->p);
        // When bit 1 is clear, the existing rows are cleared first.
        if (0 == (1 & System.Convert.ToInt32(PockToObject(sdyalog, flags->p)))) dt.Rows.Clear();
        for (int i = 0; i < m.GetLength(0); ++i) {
            DataRow row = dt.NewRow();
            for (int j = 0; j < m.GetLength(1); ++j) {
                object v;
                // Columns are matched by position, and a value that does not convert exactly is
                // stored as it is.
                row[j] = null == m[i, j] ? DBNull.Value : ConvertArg(m[i, j], dt.Columns[j].DataType, out v) ? v : m[i, j];
            }
            dt.Rows.Add(row);
        }
        // The count includes the rows that were kept as well as the new ones.
        return dt.Rows.Count;
    }

    //
    //  _GetDataTableContents - the table's rows as a matrix (DBNull as null)
    //  into data; flags is not read.
    //
    public static int _GetDataTableContents(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, LOCALP* data, LOCALP* flags) {
        DataTable dt = (DataTable)GetSavedObject(handle);
        object[,] m = new object[dt.Rows.Count, dt.Columns.Count];
        for (int i = 0; i < dt.Rows.Count; ++i)
            for (int j = 0; j < dt.Columns.Count; ++j)
                m[i, j] = DBNull.Value == dt.Rows[i][j] ? null : dt.Rows[i][j];
        data->p = ObjectToPock(sdyalog, m);
        return dt.Rows.Count;
    }

    public static tagGCHANDLE* _CreateTelsalinException(int error, char* msg, char* stack, char* source) {
        return SaveObject(new TelsalinException(error, new string(msg), null == stack ? null : new string(stack), null == source ? null : new string(source)));
    }

    //
    //  _CreateException - an exception whose message is the value.
    //
    public static tagGCHANDLE* _CreateException(LOCALP* lp) {
        return SaveObject(new Exception(System.Convert.ToString(PockToObject(null, lp->p))));
    }

    //
    //  _DisplayException - the exception's message (with debug, all of it and
    //  its stack) written to the session.
    //
    public static void _DisplayException(sTelsalinInterfaces* sdyalog, Exception e, int debug) {
        if (null != e)
            OutputStatusString(sdyalog, 0, 0 != debug ? e.ToString() : e.Message, 4);
    }

    //
    //  _InSysError - the interpreter has stopped on a system error: every
    //  event handler that the bridge attached is detached, so that nothing
    //  calls back into it, and the saved objects are let go.
    //
    public static void _InSysError() {
        if (null != EventDictionary.all) {
            // Handlers are detached before _BridgeStop. The list is then cleared so that a later
            // call finds nothing to detach.
            foreach (EventDictionary e in EventDictionary.all) Detach(e);
            EventDictionary.all.Clear();
        }
        _BridgeStop();
    }

    //
    //  _GetNthStackSection - the n-th frame of the .NET stack (0: the caller of
    //  the thunk) as "Type.Method"; null past its end.
    //
    public static Pocket* _GetNthStackSection(sTelsalinInterfaces* sdyalog, int n) {
        // Skipping two frames passes this method and the thunk, so frame 0 is the thunk's caller.
        // Past the end of the stack, GetFrame(0) is null.
        StackFrame f = new StackTrace(2 + n).GetFrame(0);
        MethodBase m = null == f ? null : f.GetMethod();
        return ObjectToPock(sdyalog, null == m ? null : m.DeclaringType + "." + m.Name);
    }
}
