/*
 * Attaches APL functions, registered by name, as handlers of .NET events through SetEventHandler
 * and its weak form. The tests check that the handlers run, can be replaced or removed, and that
 * weak handlers don't keep their source alive. Set passes the source as a saved handle, the event
 * and function names as char*, and an optional Hashtable handle mapping event names to functions.
 * The bridge answers 1 when it attaches a handler and 0 for an unknown event. Handlers get the
 * event's arguments as an object[], and for a delegate with a result the APL function's value
 * comes back to the raiser.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public unsafe class EventTests {
    /// <summary>
    /// The event's delegate returns a value, so a handler's result has to reach Fire. Count gives
    /// the number of delegates attached.
    /// </summary>
    public class Source {
        public event Func<int, int> Fired;
        public int Count { get { return null == Fired ? 0 : Fired.GetInvocationList().Length; } }
        public int Fire(int v) { return Fired(v); }
    }

    /// <summary>
    /// The weak form takes no trailing argument; otherwise both calls get the same source, events
    /// table and names.
    /// </summary>
    static int Set(object o, tagGCHANDLE* events, string name, string fn, bool weak = false) {
        fixed (char* n = name) fixed (char* f = fn)
            return weak ? Host.Thunk<del_SetEventHandlerWeak>("SetEventHandlerWeak")(null, null, Module1.SaveObject(o), 0, events, 0, 0, n, f)
                        : Host.Thunk<del_SetEventHandler>("SetEventHandler")(null, null, Module1.SaveObject(o), 0, events, 0, 0, n, f, 0);
    }

    [Fact]
    public void AplFunctionsHandleEvents() {
        string got = "";
        Module1.RegisterAplFunction("OnClick", a => got += "1" + ((Control)a[0]).Text + (a[1] is EventArgs));
        Module1.RegisterAplFunction("OnClick2", a => got += "2");
        Button b = new Button { Text = "b" };
        tagGCHANDLE* events = Module1.SaveObject(new Hashtable());
        Assert.Equal(1, Set(b, events, "Click", "OnClick"));
        b.PerformClick();
        // The second function replaces the first, so this click adds only "2". The empty name
        // below removes the handler, so the third click adds nothing and got ends as "1bTrue2".
        Set(b, events, "Click", "OnClick2");
        b.PerformClick();
        // GetEventHandler answers 1 while Click still has a handler in the table.
        fixed (char* n = "Click") Assert.Equal(1, Host.Thunk<del_GetEventHandler>("GetEventHandler")(null, null, null, 0, events, n));
        Set(b, events, "Click", "");
        b.PerformClick();
        Assert.Equal("1bTrue2", got);
        // Button has no Clack event, so Set answers 0.
        Assert.Equal(0, Set(b, events, "Clack", "OnClick"));

        TextBox t = new TextBox();
        // Without an events table the handler still runs and adds another "2".
        Set(t, null, "TextChanged", "OnClick2");
        t.Text = "x";
        Assert.Equal("1bTrue22", got);

        ManualResetEvent done = new ManualResetEvent(false);
        // DoWork runs on a worker thread. The function sets Result and signals done, and the test
        // waits up to 5 seconds for it.
        Module1.RegisterAplFunction("Work", a => { ((DoWorkEventArgs)a[1]).Result = 5; return done.Set(); });
        BackgroundWorker w = new BackgroundWorker();
        Set(w, null, "DoWork", "Work");
        w.RunWorkerAsync();
        Assert.True(done.WaitOne(5000));

        Module1.RegisterAplFunction("Twice", a => 2 * (int)a[0]);
        Source s = new Source();
        Set(s, null, "Fired", "Twice");
        Assert.Equal(42, s.Fire(21));
        LOCALP lp;
        // Fired's parameter is an int, but RaiseEvent is given a double 1.0 and is still expected
        // to answer 1.
        lp.p = Module1.ObjectToPock(null, new object[] { 1.0 });
        fixed (char* n = "Fired") Assert.Equal(1, Host.Thunk<del_RaiseEvent>("RaiseEvent")(null, null, Module1.SaveObject(s), n, &lp));
        tagGCHANDLE* iargs, imethod;
        // GetEventArgs returns the delegate's parameter types as a saved Type[], along with its
        // Invoke method.
        fixed (char* n = "Fired") Assert.Equal(1, Host.Thunk<del_GetEventArgs>("GetEventArgs")(null, null, Module1.SaveObject(s), n, &lp, &iargs, &imethod));
        Assert.Equal(new[] { typeof(int) }, Module1.GetSavedObject(iargs));
        // With a null second argument every handler is detached from s, so Count falls to 0.
        Host.Thunk<del_RemoveAllEvents>("RemoveAllEvents")(null, null, Module1.SaveObject(s), null);
        Assert.Equal(0, s.Count);
    }

    /// <summary>
    /// NoInlining keeps s a local of this frame only, so after the return only the WeakReference
    /// refers to the source.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static WeakReference Handled(bool weak) {
        Source s = new Source();
        Set(s, null, "Fired", "Twice", weak);
        return new WeakReference(s);
    }

    [Fact]
    public void WeakHandlersLetTheirSourceGo() {
        Module1.RegisterAplFunction("Twice", a => 2 * (int)a[0]);
        Host.Thunk<del_BridgeStop>("BridgeStop")(null, null);
        WeakReference weak = Handled(true), strong = Handled(false);
        Host.Thunk<del_BridgeStop>("BridgeStop")(null, null);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // After the collection, Compact is expected to drop entries whose source is gone. The
        // weakly handled source is collected, while the strong one survives with exactly one
        // entry.
        Host.Thunk<del_Compact>("Compact")(null, null);
        Assert.False(weak.IsAlive);
        Assert.True(strong.IsAlive);
        Assert.Single(EventDictionary.all, e => e.src.Target == strong.Target);
        Assert.DoesNotContain(EventDictionary.all, e => null == e.src.Target);
    }
}
