// Stand-in for the interpreter's thread map (ThreadMap, ATOM_TYPES), its latent expressions
// (the work a thread runs: a registered APL function, by a small handle) and for the host imports
// that ThreadSync calls: the interpreter's run of one thread (ve) and the Windows calls
// GetCurrentThreadId, Sleep, PostThreadMessageW, ReleaseSemaphore and DestroyHandle(uint).
// A map's hCallbackSem is a GCHandle of a SemaphoreSlim (NewSemaphore).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

public enum ATOM_TYPES {
    Z = 'Z',
}

public unsafe struct ThreadMap {
    public long AppThunks;
    public uint AppTid;
    public int Type;
    public long hLatentExpr;
    public void* hCallbackSem;
}

static unsafe partial class Module1 {
    static List<string> latent = new List<string>();
    static Dictionary<uint, Thread> tids = new Dictionary<uint, Thread>();

    public static uint LatentExpression(string fn) {
        lock (latent) {
            latent.Add(fn);
            return (uint)latent.Count;
        }
    }

    public static void* NewSemaphore() {
        return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(new SemaphoreSlim(0)));
    }

    public static uint GetCurrentThreadId() {
        uint id = (uint)Thread.CurrentThread.ManagedThreadId;
        lock (tids) tids[id] = Thread.CurrentThread;
        return id;
    }

    public static void Sleep(int ms) {
        Thread.Sleep(ms);
    }

    //
    //  ve - runs the thread's latent expression, then waits idle until the
    //  map's semaphore lets it end.
    //
    public static void ve(sTelsalinInterfaces* sdyalog, ThreadMap* map, void* expr, void* result) {
        string fn = null;
        lock (latent)
            if (0 != map->hLatentExpr) fn = latent[(int)map->hLatentExpr - 1];
        if (null != fn) RunAplFunction(sdyalog, fn, new object[0]);
        map->Type = (int)ATOM_TYPES.Z;
        ((SemaphoreSlim)GCHandle.FromIntPtr((IntPtr)map->hCallbackSem).Target).Wait();
    }

    public static int PostThreadMessageW(uint tid, uint msg, ulong wParam, long lParam) {
        Thread t;
        lock (tids) return tids.TryGetValue(tid, out t) && t.IsAlive ? 1 : 0;
    }

    public static int ReleaseSemaphore(void* hSemaphore, int count, int previous) {
        ((SemaphoreSlim)GCHandle.FromIntPtr((IntPtr)hSemaphore).Target).Release(count);
        return 1;
    }

    public static void DestroyHandle(uint handle) {
        lock (latent) latent[(int)handle - 1] = null;
    }
}
