/*
 * Binds plain .NET collections as APL data under an id with token 1, asks NewDataBoundHandler for
 * a handler over them, and checks that WinForms controls read and change that data through the
 * handler. Bind registers the data, fills a DATA_HANDLER_INFO and reads the new handler back from
 * its saved handle. SendChanged tells a handler that the APL side changed, by name, with a new
 * count or -1 for the same count. The tests expect a vector to act as an IList, a table as an
 * IList of row objects with the given column names as properties, and a namespace as an object
 * raising PropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Telsalin.Data;
using Xunit;

public unsafe class DataBindTests {
    /// <summary>
    /// The token is always 1, so only the id tells bindings apart. Binding the same id twice, as
    /// the nested test does with 4, gives both handlers the same data. The column count is fixed at
    /// 2, which fits every table bound here.
    /// </summary>
    static object Bind(int kind, int id, object data, int rows, string name, object[] names = null, object parent = null, int sourceRow = -1, int sourceCol = -1) {
        Module1.BindAplData(id, 1, data);
        DATA_HANDLER_INFO info;
        Module1.FillDataHandlerInfo(&info, kind, id, 1, (int)Module1.SaveObject(parent), rows, 2, sourceRow, sourceCol, names, name);
        // The handler is expected to answer 1 and write the new handler's handle at offset 12,
        // where DataHandlerInfoHandle reads it on the next line.
        Assert.Equal(1, Host.Thunk<del_NewDataBoundHandler>("NewDataBoundHandler")(null, null, &info));
        return Module1.GetSavedObject((tagGCHANDLE*)Module1.DataHandlerInfoHandle(&info));
    }

    static void SendChanged(object handler, int count, string name) {
        DATA_HANDLER_UPDATE u;
        fixed (char* n = name) {
            // Null indices leave the Pocket pointer at 0, which means all indices changed. The
            // name pointer is only valid inside fixed, so the call has to stay in this block.
            Module1.FillDataHandlerUpdate(&u, count, null, n);
            Host.Thunk<del_DataBoundSendChanged>("DataBoundSendChanged")(null, null, Module1.SaveObject(handler), &u);
        }
    }

    [Fact]
    public void ControlsBindToAplArrays() {
        List<object> names = new List<object> { "ann", "bob", "cy" };
        IList list = (IList)Bind(0, 1, names, 3, "names");
        ListBox lb = new ListBox { BindingContext = new BindingContext(), DataSource = list };
        Assert.Equal("bob", lb.Items[1]);
        // Adding to names directly goes around the handler, so the ListBox is only checked after
        // SendChanged reports the new count of 4.
        names.Add("dee");
        SendChanged(list, 4, "names");
        Assert.Equal(4, lb.Items.Count);
        // Edits through the handler land in names itself: appending eve and dropping ann leaves
        // bob, cy, dee, eve.
        list.Add("eve");
        list.RemoveAt(0);
        Assert.Equal(new object[] { "bob", "cy", "dee", "eve" }, names);

        List<object[]> table = new List<object[]> { new object[] { "a", 1 }, new object[] { "b", 2 }, new object[] { "c", 3 } };
        // The names become the row properties, so the grid's second column binds to Age.
        IList rows = (IList)Bind(2, 2, table, 3, "table", new object[] { "Name", "Age" });
        DataGridView grid = new DataGridView { BindingContext = new BindingContext(), DataSource = rows };
        Assert.Equal("Age", grid.Columns[1].DataPropertyName);
        grid.Rows[1].Cells[0].Value = "B";
        Assert.Equal("B", table[1][0]);
        rows.RemoveAt(0);
        Assert.Equal(2, table.Count);
        // After row 0 is removed the rows shift, and index 1 now holds the c row.
        Assert.Equal("c", rows[1].GetType().GetProperty("Name").GetValue(rows[1]));

        Dictionary<string, object> space = new Dictionary<string, object> { { "Title", "t" } };
        object ns = Bind(1, 3, space, 0, "space", new object[] { "Title" });
        List<string> changed = new List<string>();
        ((INotifyPropertyChanged)ns).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        // One Title change comes from this setter and the second from SendChanged with count -1,
        // so changed holds two entries.
        ns.GetType().GetProperty("Title").SetValue(ns, "u");
        Assert.Equal("u", space["Title"]);
        space["Title"] = "v";
        SendChanged(ns, -1, "Title");
        Assert.Equal("v", ns.GetType().GetProperty("Title").GetValue(ns));
        Assert.Equal(new[] { "Title", "Title" }, changed);
    }

    [Fact]
    public void NestedTablesInsertsRemovesAndCounts() {
        List<object[]> inner = new List<object[]> { new object[] { "x", 7 } };
        List<object[]> outer = new List<object[]> { new object[] { "o", inner } };
        DataBoundHandler o = (DataBoundHandler)Bind(2, 4, outer, 1, "outer", new object[] { "Name", "Inner" });
        // This reuses id 4 with parent o and source (0, 1), the cell of outer that holds inner.
        IList n = (IList)Bind(2, 4, outer, 1, "inner", new object[] { "Key", "Value" }, o, 0, 1);
        Assert.Equal(7, n[0].GetType().GetProperty("Value").GetValue(n[0]));
        ElementChangedEventArgs got = null;
        o.ElementChanged += (s, e) => got = e;
        ((DataBoundHandler)n).InnerChanged(0, "Value");
        Assert.Equal(new object[] { "outer", "inner" }, got.Path);
        Assert.Equal(new[] { 0 }, got.Indices);

        List<object> v = new List<object> { "a", "c" };
        IList list = (IList)Bind(0, 5, v, 2, "v");
        list.Insert(1, "b");
        // Removing a missing value deletes nothing, because SyncDoDataBind's remove finds index
        // -1. The count therefore stays at 3.
        list.Remove("zzz");
        Assert.Equal(3, list.Count);
        Assert.Equal(new object[] { "a", "b", "c" }, v);
        inner.Add(new object[] { "y", 8 });
        // inner grew outside the handler, so n only reports 2 rows after SendChanged. RemoveAt(1)
        // then takes the new row out of inner itself.
        SendChanged(n, 2, "inner");
        Assert.Equal(2, n.Count);
        n.RemoveAt(1);
        Assert.Single(inner);
    }
}
