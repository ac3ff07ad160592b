using System;
using System.Collections.Generic;

//
//  The table of saved objects. A handle (tagGCHANDLE*) is the small integer
//  id of the slot that holds its object; 0 is no object. Freed slots are
//  reused, lowest first; Compact drops the free slots at the end.
//
static unsafe partial class Module1 {
    static List<object> saved = new List<object> { null };
    static SortedSet<int> free = new SortedSet<int>();

    public static tagGCHANDLE* SaveObject(object o) {
        if (null == o) return null;
        lock (saved) {
            int id = saved.Count;
            if (free.Count > 0) {
                id = free.Min;
                free.Remove(id);
                saved[id] = o;
            } else {
                saved.Add(o);
            }
            return (tagGCHANDLE*)id;
        }
    }

    public static object GetSavedObject(tagGCHANDLE* handle) {
        long id = (long)handle;
        lock (saved) {
            return (id > 0 && id < saved.Count) ? saved[(int)id] : null;
        }
    }

    public static Type GetSavedType(object o, tagGCHANDLE* type) {
        if (null != type) return GetSavedObject(type) as Type;
        return null == o ? null : o.GetType();
    }

    public static bool IsAllocated(tagGCHANDLE* handle) {
        return null != GetSavedObject(handle);
    }

    public static tagGCHANDLE* DupSavedObject(tagGCHANDLE* handle) {
        return SaveObject(GetSavedObject(handle));
    }

    public static int DestroyHandle(tagGCHANDLE* handle) {
        lock (saved) {
            if (!IsAllocated(handle)) return 0;
            saved[(int)handle] = null;
            free.Add((int)handle);
            return 1;
        }
    }

    public static int _SameReference(tagGCHANDLE* id1, tagGCHANDLE* id2) {
        return object.ReferenceEquals(GetSavedObject(id1), GetSavedObject(id2)) ? 1 : 0;
    }

    //
    //  _Compact - drops the events whose source is gone and the free slots at
    //  the end of the table; answers the number of objects still saved.
    //
    public static int _Compact() {
        EventDictionary.Compact();
        lock (saved) {
            int last = saved.Count - 1;
            while (last > 0 && null == saved[last]) {
                saved.RemoveAt(last);
                free.Remove(last);
                --last;
            }
            return saved.Count - 1 - free.Count;
        }
    }

    public static int _CallDispose(sTelsalinInterfaces* sdyalog, tagGCHANDLE** handles, ulong n) {
        int disposed = 0;
        for (ulong i = 0; i < n; ++i) {
            IDisposable d = GetSavedObject(handles[i]) as IDisposable;
            if (null != d) {
                d.Dispose();
                ++disposed;
            }
        }
        return disposed;
    }

    //
    //  _DumpObjectsToPocket - the saved objects as a matrix: each row a
    //  handle and its object.
    //
    public static void _DumpObjectsToPocket(sTelsalinInterfaces* sdyalog, LOCALP* lp) {
        lock (saved) {
            object[,] dump = new object[saved.Count - 1 - free.Count, 2];
            int i = 0;
            for (int id = 1; id < saved.Count; ++id)
                if (null != saved[id]) {
                    dump[i, 0] = id;
                    dump[i++, 1] = saved[id];
                }
            lp->p = ObjectToPock(sdyalog, dump);
        }
    }

    //
    //  _BridgeStop - the interpreter has stopped the bridge: every saved
    //  object is let go.
    //
    public static void _BridgeStop() {
        lock (saved) {
            saved.RemoveRange(1, saved.Count - 1);
            free.Clear();
        }
    }
}
