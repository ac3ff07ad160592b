// Stands in for the Telsalin interpreter: loads the bridge as the interpreter does, takes the
// table of entry points that it hands on, and calls the bridge through those entries only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

unsafe static class Program {
    static IntPtr table;
    static Type layout;

    /// <summary>
    /// Reads the function pointer stored at the named tagDelegates field's offset in the table and
    /// wraps it as T; Main must set table and layout first.
    /// </summary>
    static T Entry<T>(string name) {
        return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(table, (int)Marshal.OffsetOf(layout, name)));
    }

    static LOCALP Value(object v) {
        LOCALP lp;
        lp.p = Module1.ObjectToPock(null, v);
        return lp;
    }

    /// <summary>
    /// The arguments travel as one APL vector. The call stays inside fixed so the name pointer
    /// remains pinned, and the result is read back from the slot ExecuteMethod filled.
    /// </summary>
    static object Call(tagGCHANDLE* o, string name, params object[] args) {
        ExecuteMethodArgs a;
        LOCALP result, values = Value(args);
        fixed (char* n = name) {
            Module1.FillExecuteMethodArgs(&a, o, null, n, &values, &result, null);
            Entry<del_ExecuteMethod>("ExecuteMethod")(null, null, &a);
        }
        return Module1.PockToObject(null, result.p);
    }

    static tagGCHANDLE* New(tagGCHANDLE* ac, string name, params object[] args) {
        LOCALP values = Value(args);
        fixed (char* n = name) return Entry<del_Load>("Load")(null, null, ac, n, null, &values);
    }

    /// <summary>
    /// The type is resolved through the using-list, then FindPropMatch picks the property taking no
    /// index arguments; the handle it returns is what GetProperty and SetProperty take.
    /// </summary>
    static tagGCHANDLE* Property(tagGCHANDLE* ac, string type, string name) {
        tagGCHANDLE* t;
        tagNET_FROM_APL f;
        LOCALP none = Value(new object[0]);
        fixed (char* tn = type) Entry<del_IsType>("IsType")(null, null, ac, tn, &t);
        fixed (char* n = name) {
            Module1.FillNetFromApl(&f, t, n, &none);
            Entry<del_FindPropMatch>("FindPropMatch")(null, null, &f);
        }
        return Module1.NetFromAplMatch(&f);
    }

    static void Set(tagGCHANDLE* o, tagGCHANDLE* property, object v) {
        LOCALP lp = Value(v);
        Entry<del_SetProperty>("SetProperty")(null, null, o, property, &lp, 0);
    }

    static void Main() {
        Assembly bridge = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelsalinBridge.dll"));
        Type thunks = bridge.GetType("AppDomainThunksImplementation");
        layout = bridge.GetType("tagDelegates");
        // Visual styles are enabled before any control is made, and the table must be fetched
        // before Entry is used.
        thunks.GetMethod("WinForms_InitInDomain", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        table = (IntPtr)(long)thunks.GetMethod("GetThunksAndStick", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        Console.WriteLine("table of entry points at 0x" + table.ToString("x"));

        Module1.RegisterAplFunction("OnClick", args => {
            Console.WriteLine("APL function OnClick ran: sender " + args[0].GetType().Name + ", " + args[1].GetType().Name);
            return null;
        });

        tagGCHANDLE* ac;
        // The first line has no comma, so its namespace is looked up in mscorlib's assembly; a
        // null ac makes a new using-list whose handle is returned.
        fixed (char* u = "System.Text\nSystem.Windows.Forms,System.Windows.Forms.dll") ac = Entry<del_LoadAssemblies>("LoadAssemblies")(null, null, null, null, u);
        Console.WriteLine("using-list: handle " + (long)ac);

        // "StringBuilder" resolves through the System.Text entry of the using-list.
        tagGCHANDLE* sb = New(ac, "StringBuilder", "Hello");
        Call(sb, "Append", ", world");
        Console.WriteLine("StringBuilder: " + Call(sb, "ToString"));

        LOCALP length = Value(new object[0]);
        Entry<del_GetProperty>("GetProperty")(null, null, sb, Property(ac, "StringBuilder", "Length"), &length);
        Console.WriteLine("Length: " + Module1.PockToObject(null, length.p));

        tagGCHANDLE* button = New(ac, "Button");
        fixed (char* e = "Click") fixed (char* fn = "OnClick")
            Entry<del_SetEventHandler>("SetEventHandler")(null, null, button, 0, null, 0, 0, e, fn, 0);
        Call(button, "PerformClick");

        Module1.BindAplData(1, 1, new List<object> { "ann", "bob", "cy" });
        DATA_HANDLER_INFO info;
        Module1.FillDataHandlerInfo(&info, 0, 1, 1, 0, 3, 1, -1, -1, null, "names");
        Entry<del_NewDataBoundHandler>("NewDataBoundHandler")(null, null, &info);
        tagGCHANDLE* list = New(ac, "ListBox");
        // A ListBox on no form has no BindingContext, so one is set before DataSource.
        Set(list, Property(ac, "ListBox", "BindingContext"), Module1.GetSavedObject(New(ac, "BindingContext")));
        Set(list, Property(ac, "ListBox", "DataSource"), Module1.GetSavedObject((tagGCHANDLE*)Module1.DataHandlerInfoHandle(&info)));
        LOCALP items = Value(new object[0]);
        Entry<del_GetProperty>("GetProperty")(null, null, list, Property(ac, "ListBox", "Items"), &items);
        // Items is saved back into a handle so that EnumeratorCreate can walk it; EnumeratorGetAll
        // then overwrites items with every element.
        tagGCHANDLE* walk = Entry<del_EnumeratorCreate>("EnumeratorCreate")(null, null, Module1.SaveObject(Module1.PockToObject(null, items.p)));
        Entry<del_EnumeratorGetAll>("EnumeratorGetAll")(null, null, walk, &items);
        Console.WriteLine("ListBox bound to an APL vector shows: " + string.Join(" ", (object[])Module1.PockToObject(null, items.p)));
    }
}
