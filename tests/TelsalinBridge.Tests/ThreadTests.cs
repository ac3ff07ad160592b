/*
 * Starts and stops threads through CreateNetThread and AbortNetThread, using a ThreadMap block on
 * the unmanaged heap that the bridge fills in and the test reads. Start registers a function under
 * the work name that signals the event and, for the name Busy, never returns, then waits up to
 * five seconds for it to begin. The last test loads Windows Forms controls through NetControlLoad
 * and checks the container and inner control it hands back.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public unsafe class ThreadTests {
    static ThreadMap* Start(string work, ManualResetEvent started) {
        Module1.RegisterAplFunction(work, a => {
            started.Set();
            while ("Busy" == work) Thread.Sleep(10);
            return null;
        });
        ThreadMap* map = (ThreadMap*)Marshal.AllocHGlobal(sizeof(ThreadMap));
        *map = new ThreadMap { hCallbackSem = Module1.NewSemaphore(), hLatentExpr = Module1.LatentExpression(work) };
        Assert.Equal(1, Host.Thunk<del_CreateNetThread>("CreateNetThread")(null, null, map));
        Assert.True(started.WaitOne(5000));
        return map;
    }

    [Fact]
    public void InterpreterThreadsStartAndEnd() {
        ManualResetEvent started = new ManualResetEvent(false);
        ThreadMap* map = Start("Idle", started);
        // Polls up to 500 times, 10 ms apart, for Type to reach ATOM_TYPES.Z before checking the
        // thread's table.
        for (int i = 0; i < 500 && map->Type != (int)ATOM_TYPES.Z; ++i) Thread.Sleep(10);
        Assert.Equal(AppDomainThunksImplementation.Thunks, map->AppThunks);
        // Aborting with 1 clears hLatentExpr, whereas the Busy test aborts with 0 and finds it
        // unchanged.
        Assert.Equal(1, Host.Thunk<del_AbortNetThread>("AbortNetThread")(null, null, map, 1));
        Assert.Equal(0, map->hLatentExpr);
        // PostThreadMessageW returns 0 once the thread id no longer takes messages, so this waits
        // about five seconds at most for the thread to end.
        for (int i = 0; i < 500 && 0 != Module1.PostThreadMessageW(map->AppTid, 0, 0, 0); ++i) Thread.Sleep(10);
        Assert.Equal(0, Module1.PostThreadMessageW(map->AppTid, 0, 0, 0));
    }

    [Fact]
    public void BusyThreadsAreAborted() {
        ThreadMap* map = Start("Busy", new ManualResetEvent(false));
        long expr = map->hLatentExpr;
        Assert.Equal(1, Host.Thunk<del_AbortNetThread>("AbortNetThread")(null, null, map, 0));
        Assert.Equal(expr, map->hLatentExpr);
        Assert.Equal(0, Module1.PostThreadMessageW(map->AppTid, 0, 0, 0));
    }

    [Fact]
    public void ControlsInContainers() {
        Host.CallBridge("WinForms_InitInDomain");
        tagGCHANDLE* ac, inner;
        fixed (char* u = "System.Windows.Forms,System.Windows.Forms.dll") ac = Host.Thunk<del_LoadAssemblies>("LoadAssemblies")(null, null, null, null, u);
        LOCALP args;
        args.p = Module1.ObjectToPock(null, new object[0]);
        tagGCHANDLE* c;
        fixed (char* n = "DateTimePicker") c = Host.Thunk<del_NetControlLoad>("NetControlLoad")(null, null, ac, n, &args, &inner);
        Control container = (Control)Module1.GetSavedObject(c), picker = (Control)Module1.GetSavedObject(inner);
        Assert.IsType<DateTimePicker>(picker);
        // The width set on the container is read back from the picker.
        container.Width = 321;
        Assert.Equal(321, picker.Width);
        Assert.NotEqual(0L, Host.Thunk<del_GetControlHandle>("GetControlHandle")(null, null, inner));
        IUnknown* unknown;
        Assert.Equal(1, Host.Thunk<del_NetControlGetIUnknown>("NetControlGetIUnknown")(null, null, c, &unknown));
        Assert.Same(container, Marshal.GetObjectForIUnknown((IntPtr)unknown));

        TextWriter console = Console.Out;
        StringWriter session = new StringWriter();
        Console.SetOut(session);
        // Timer is not a Control, so NetControlLoad returns null and writes the reason to the
        // console, which the StringWriter captures.
        fixed (char* n = "Timer") Assert.True(null == Host.Thunk<del_NetControlLoad>("NetControlLoad")(null, null, ac, n, &args, &inner));
        Console.SetOut(console);
        Assert.Contains("Timer is not a System.Windows.Forms.Control", session.ToString());
    }
}
