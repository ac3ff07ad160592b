using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

//
//  Interpreter threads and .NET controls on APL forms.
//
static unsafe partial class Module1 {
    /// <summary>
    /// The dictionary is keyed by the map's address and is reached from more than one thread, so it
    /// is only touched under its own lock.
    /// </summary>
    static Dictionary<IntPtr, ThreadSync> threads = new Dictionary<IntPtr, ThreadSync>();

    //
    //  _CreateNetThread - a ThreadSync, kept by its map, runs the
    //  interpreter's thread on an STA thread of its own.
    //
    public static int _CreateNetThread(sTelsalinInterfaces* sdyalog, void* map) {
        lock (threads) threads[(IntPtr)map] = new ThreadSync(sdyalog, (ThreadMap*)map);
        return 1;
    }

    //
    //  _AbortNetThread - ends the map's thread (del: its latent expression is
    //  freed too); answers whether it ended.
    //
    public static int _AbortNetThread(void* map, int del) {
        ThreadSync ts;
        lock (threads) {
            ts = threads[(IntPtr)map];
            threads.Remove((IntPtr)map);
        }
        // Abort runs outside the lock so that a slow end does not hold up the maps of other
        // threads.
        return ts.Abort(0 != del);
    }

    //
    //  _NetControlLoad - the control made under ac inside a new
    //  TelsalinControlContainer: the control's handle into Inner, the
    //  container's as the answer.
    //
    public static tagGCHANDLE* _NetControlLoad(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, LOCALP* args, tagGCHANDLE** Inner) {
        tagGCHANDLE* h = _Load(sdyalog, ac, name, null, args, 0);
        Control c = GetSavedObject(h) as Control;
        if (null == c) {
            // The handle is let go so that nothing keeps the loaded object; Inner is written only
            // on success.
            DestroyHandle(h);
            OutputStatusString(sdyalog, 0, new string(name) + " is not a System.Windows.Forms.Control", 4);
            return null;
        }
        *Inner = h;
        return SaveObject(new TelsalinControlContainer(c));
    }

    //
    //  _NetControlGetIUnknown - the container's COM IUnknown, for the form to
    //  host it.
    //
    public static int _NetControlGetIUnknown(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, IUnknown** ptr) {
        *ptr = (IUnknown*)Marshal.GetIUnknownForObject(GetSavedObject(handle));
        return 1;
    }

    public static long WinFormsGetControlHandle(object o) {
        // Reading Handle creates the window if it does not exist yet.
        return ((Control)o).Handle.ToInt64();
    }

    public static void WinForms_Init() {
        // This takes effect only for controls made after it.
        Application.EnableVisualStyles();
    }
}
