using System;
using System.Windows.Forms;
using System.Threading;


#if CLASSIC
using tagGCHANDLE = System.Int64;
#else
using tagGCHANDLE = Pocket.Void;
#endif

public class ThreadSync {
    public unsafe sTelsalinInterfaces* _sdyalog;
    public unsafe ThreadMap *_map;
    public Thread _thread;

    public int Running(Thread thread) {
        switch (thread.ThreadState) {
        case ThreadState.Aborted:
        case ThreadState.Stopped:
            return 0;
        }
        return 1;
    }

}
