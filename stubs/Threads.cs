// Stand-in for the interpreter's thread map (ThreadMap, ATOM_TYPES) and for the host imports that
// ThreadSync calls: the interpreter's run of one thread (ve) and the Windows calls
// GetCurrentThreadId, Sleep, PostThreadMessageW, ReleaseSemaphore and DestroyHandle(uint).
using System;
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
    const string ThreadsIssue = "issue 9: Interpreter threads and .NET controls on APL forms";

    public static uint GetCurrentThreadId() {
        return (uint)Thread.CurrentThread.ManagedThreadId;
    }

    public static void Sleep(int ms) {
        Thread.Sleep(ms);
    }

    public static void ve(sTelsalinInterfaces* sdyalog, ThreadMap* map, void* expr, void* result) {
        throw new NotImplementedException(ThreadsIssue);
    }

    public static int PostThreadMessageW(uint tid, uint msg, ulong wParam, long lParam) {
        throw new NotImplementedException(ThreadsIssue);
    }

    public static int ReleaseSemaphore(void* hSemaphore, int count, int previous) {
        throw new NotImplementedException(ThreadsIssue);
    }

    public static void DestroyHandle(uint handle) {
        throw new NotImplementedException(ThreadsIssue);
    }
}
