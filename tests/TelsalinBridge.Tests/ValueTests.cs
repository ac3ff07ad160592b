/*
 * Covers value conversion, sorting, enumeration, file reading, DataTable filling, and exception
 * and event cleanup through the bridge. Values travel as pockets or saved-object handles. Sort
 * saves each object, lets SortRefArray reorder the handle array in place, then reads the objects
 * back in the new order. The second test captures the console to check what DisplayException
 * writes and uses Source to see whether InSysError detaches a handler recorded in EventDictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

public unsafe class ValueTests {
    public class Source {
        public event EventHandler Fired;
        /// <summary>
        /// True while any handler is still attached to Fired.
        /// </summary>
        public bool Handled { get { return null != Fired; } }
    }

    static object Cast(Type t, object v) {
        LOCALP lp;
        lp.p = Module1.ObjectToPock(null, v);
        return Module1.GetSavedObject(Host.Thunk<del_Cast>("Cast")(null, null, 0, Module1.SaveObject(t), null, &lp));
    }

    /// <summary>
    /// The asserts show up set to 1 sorts ascending and 0 descending.
    /// </summary>
    static object[] Sort(int up, params object[] objects) {
        tagGCHANDLE*[] hs = new tagGCHANDLE*[objects.Length];
        for (int i = 0; i < hs.Length; ++i) hs[i] = Module1.SaveObject(objects[i]);
        fixed (tagGCHANDLE** p = hs)
            if (0 == Host.Thunk<del_SortRefArray>("SortRefArray")(null, null, p, (ulong)hs.Length, up)) return null;
        object[] sorted = new object[hs.Length];
        for (int i = 0; i < hs.Length; ++i) sorted[i] = Module1.GetSavedObject(hs[i]);
        return sorted;
    }

    static string Read(string file, int bytes) {
        // bytes limits how much is read and -1 reads all: the UTF-8 "été" cut at 3 bytes gives
        // "ét", since é takes two bytes.
        fixed (char* f = file) return (string)Module1.PockToObject(null, Host.Thunk<del_ReadUnicodeFile>("ReadUnicodeFile")(null, null, f, bytes));
    }

    [Fact]
    public void CastFormatSortEnumerateReadAndTables() {
        Assert.Equal(3.0, Cast(typeof(double), 3));
        Assert.Equal(42, Cast(typeof(int), "42"));
        Assert.Throws<TelsalinNoConversionException>(() => Cast(typeof(int), "4x"));
        LOCALP lp;
        Host.Thunk<del__ToString>("_ToString")(null, null, Module1.SaveObject(new StringBuilder("sb")), null, &lp);
        Assert.Equal("sb", Module1.PockToObject(null, lp.p));

        DateTime d1 = new DateTime(2001, 1, 1), d2 = new DateTime(2002, 1, 1), d3 = new DateTime(2003, 1, 1);
        Assert.Equal(new object[] { d1, d2, d3 }, Sort(1, d2, d3, d1));
        Assert.Equal(new object[] { "c", "b", "a" }, Sort(0, "b", "a", "c"));
        Assert.Null(Sort(1, "a", 1));

        tagGCHANDLE* e = Host.Thunk<del_EnumeratorCreate>("EnumeratorCreate")(null, null, Module1.SaveObject(new List<string> { "x", "y" }));
        // GetNext returns 1 with the next item while items remain and 0 once both strings are
        // used.
        Assert.Equal(1, Host.Thunk<del_EnumeratorGetNext>("EnumeratorGetNext")(null, null, e, &lp));
        Assert.Equal("x", Module1.PockToObject(null, lp.p));
        Assert.Equal(1, Host.Thunk<del_EnumeratorGetNext>("EnumeratorGetNext")(null, null, e, &lp));
        Assert.Equal(0, Host.Thunk<del_EnumeratorGetNext>("EnumeratorGetNext")(null, null, e, &lp));
        e = Host.Thunk<del_EnumeratorCreate>("EnumeratorCreate")(null, null, Module1.SaveObject(new Hashtable { { "k", 1 } }));
        // GetAll returns the items at once; a Hashtable yields DictionaryEntry values.
        Assert.Equal(1, Host.Thunk<del_EnumeratorGetAll>("EnumeratorGetAll")(null, null, e, &lp));
        Assert.Equal(new DictionaryEntry("k", 1), ((object[])Module1.PockToObject(null, lp.p))[0]);

        string file = Path.GetTempFileName();
        File.WriteAllText(file, "été", Encoding.Unicode);
        Assert.Equal("été", Read(file, -1));
        File.WriteAllText(file, "été", new UTF8Encoding(false));
        Assert.Equal("ét", Read(file, 3));

        DataTable dt = new DataTable();
        dt.Columns.Add("Name", typeof(string));
        dt.Columns.Add("Age", typeof(int));
        tagGCHANDLE* h = Module1.SaveObject(dt);
        LOCALP data, flags;
        data.p = Module1.ObjectToPock(null, new object[,] { { "a", 1 }, { "b", 2.0 }, { "c", null } });
        flags.p = Module1.ObjectToPock(null, 0);
        // With flags 0 the rows replace the table's contents, so a second call still gives 3; with
        // flags 1 they are appended, giving 6, and rows 4 and 5 show 2.0 stored as the int 2 and
        // null kept as null.
        Assert.Equal(3, Host.Thunk<del_SetDataTableContents>("SetDataTableContents")(null, null, h, &data, &flags));
        Assert.Equal(3, Host.Thunk<del_SetDataTableContents>("SetDataTableContents")(null, null, h, &data, &flags));
        flags.p = Module1.ObjectToPock(null, 1);
        Assert.Equal(6, Host.Thunk<del_SetDataTableContents>("SetDataTableContents")(null, null, h, &data, &flags));
        Host.Thunk<del_GetDataTableContents>("GetDataTableContents")(null, null, h, &data, &flags);
        object[,] back = (object[,])Module1.PockToObject(null, data.p);
        Assert.Equal(new object[] { "b", 2, "c", null }, new[] { back[4, 0], back[4, 1], back[5, 0], back[5, 1] });
    }

    [Fact]
    public void ExceptionsAndTheStack() {
        tagGCHANDLE* h;
        // Builds the exception with error number 11, the message, and the stack text that becomes
        // its StackTrace.
        fixed (char* msg = "DOMAIN ERROR") fixed (char* stack = "f[2]") h = Host.Thunk<del_CreateTelsalinException>("CreateTelsalinException")(null, null, 11, msg, stack, null);
        Telsalin.TelsalinException e = (Telsalin.TelsalinException)Module1.GetSavedObject(h);
        Assert.Equal(11, e.Error);
        Assert.Equal("f[2]", e.StackTrace);

        TextWriter console = Console.Out;
        StringWriter session = new StringWriter();
        Console.SetOut(session);
        // With 0 only the message is written; with 1 the exception's System.Exception: boom form
        // is written.
        Host.Thunk<del_DisplayException>("DisplayException")(null, null, h, 0);
        LOCALP lp;
        lp.p = Module1.ObjectToPock(null, "boom");
        Host.Thunk<del_DisplayException>("DisplayException")(null, null, Host.Thunk<del_CreateException>("CreateException")(null, null, &lp), 1);
        Console.SetOut(console);
        Assert.Equal("DOMAIN ERROR" + Environment.NewLine + "System.Exception: boom" + Environment.NewLine, session.ToString());

        // Section 0 names the running test as class.method.
        Assert.Equal("ValueTests.ExceptionsAndTheStack", Module1.PockToObject(null, Host.Thunk<del_GetNthStackSection>("GetNthStackSection")(null, null, 0)));

        Source src = new Source();
        EventHandler handler = (s, a) => { };
        src.Fired += handler;
        EventDictionary.Add(null, src, "Fired", handler, 0);
        // InSysError detaches the handler recorded for src, so Fired is empty and the dictionary
        // no longer finds the entry.
        Host.Thunk<del_InSysError>("InSysError")(null, null, 0, 0);
        Assert.False(src.Handled);
        Assert.Null(EventDictionary.Find(null, src, "Fired", 0));
    }
}
