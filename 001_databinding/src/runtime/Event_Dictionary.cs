using tagGCHANDLE = System.Int64;

internal class EventDictionary {
    internal System.WeakReference src;
    internal string name;
    internal unsafe sTelsalinInterfaces* sdyalog;
    internal System.Delegate del;
    internal int server;

    internal static System.Collections.Generic.List<EventDictionary> all;

    public static unsafe EventDictionary Add(sTelsalinInterfaces* _sdyalog, object _src, string _name, System.Delegate _del, int _server) {
        EventDictionary d = new EventDictionary();
        d.sdyalog = _sdyalog;
        d.src = new System.WeakReference(_src);
        d.name = _name;
        d.del = _del;
        d.server = _server;

        if (all == null)
            all = new System.Collections.Generic.List<EventDictionary>(10);
        all.Add(d);

        return d;
    }

    public static unsafe EventDictionary Find(sTelsalinInterfaces* _sdyalog, object _src, string _name, int _server) {
        EventDictionary rslt = null;
        if (all != null)
        foreach (EventDictionary i in all) {
            if (i.sdyalog == _sdyalog && 
                i.name == _name &&
                i.server == _server &&
                object.ReferenceEquals(_src, i.src.Target)) {
                rslt = i;
                break;
            }
        }
        return rslt;
    }

    public static unsafe EventDictionary Remove(sTelsalinInterfaces* _sdyalog, object _src, string _name, int _server) {
        EventDictionary item = Find(_sdyalog, _src, _name, _server);
        if (item != null) {
            all.Remove(item);
        }
        return item;
    }

    public static EventDictionary Remove(EventDictionary item) {
        if (item != null) all.Remove(item);
        return item;
    }

    private static bool object_gone(EventDictionary e) {
        return null == e.src.Target;
    }

    internal static void Compact() {
        if (all != null)
            all.RemoveAll(object_gone);
    }
}
