using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UsingList = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, AssemblyMetaDataCache>>;

//
//  Assemblies, types and namespaces. A using-list (the ac handle) is
//  a list of pairs: a namespace and the AssemblyMetaDataCache of the
//  assembly it is looked for in.
//
static unsafe partial class Module1 {
    //
    //  LoadAssemblyByName - a file, an assembly already loaded, one in the
    //  runtime's directory (as "System.Windows.Forms.dll" is), else by its
    //  display name.
    //
    static Assembly LoadAssemblyByName(string name) {
        // An existing path wins; otherwise the name is a simple assembly name, with or without
        // ".dll".
        if (File.Exists(name)) return Assembly.LoadFrom(name);
        string simple = name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        // This compares against the simple name, case-sensitively, so "System.Windows.Forms.dll"
        // matches the loaded "System.Windows.Forms".
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            if (a.GetName().Name == simple) return a;
        string file = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), simple + ".dll");
        if (File.Exists(file)) return Assembly.LoadFrom(file);
        // The last try is the name as given, taken as a display name, and a failure here throws.
        return Assembly.Load(name);
    }

    //
    //  CopyString - as much of s as fits in len characters, NUL ended.
    //
    static void CopyString(string s, char* buf, ulong len) {
        // A len of 0 writes nothing, not even the NUL.
        if (0 == len) return;
        // Taking at most len - 1 characters leaves room for the NUL: 13 characters with len 10
        // give 9 characters and a NUL at buf[9].
        int n = (int)Math.Min((ulong)s.Length, len - 1);
        Marshal.Copy(s.ToCharArray(), 0, (IntPtr)buf, n);
        buf[n] = '\0';
    }

    static string Qualify(string ns, string name) {
        // ("System", "IO") gives "System.IO"; when either side is empty, the other is given alone.
        return 0 == ns.Length ? name : 0 == name.Length ? ns : ns + "." + name;
    }

    public static int _LoadAssembly(sTelsalinInterfaces* sdyalog, char* file, int read, char* ebuf, ulong elen) {
        try {
            Globals.CCCheck(LoadAssemblyByName(new string(file)));
            return 1;
        } catch (Exception e) {
            CopyString(e.Message, ebuf, elen);
            return 0;
        }
    }

    //
    //  _LoadAssemblies - names holds the entries of the using-list, one to a
    //  line, each "namespace,assembly" (no assembly: mscorlib's).
    //
    public static tagGCHANDLE* _LoadAssemblies(sTelsalinInterfaces* sdyalog, tagGCHANDLE* domain, tagGCHANDLE* ac, char* names) {
        // A list passed in is extended in place and its own handle is answered; otherwise a new
        // list is saved.
        UsingList given = GetSavedObject(ac) as UsingList, list = given ?? new UsingList();
        foreach (string entry in new string(names).Split('\n')) {
            int comma = entry.IndexOf(',');
            string ns = (comma < 0 ? entry : entry.Substring(0, comma)).Trim();
            string asm = comma < 0 ? "" : entry.Substring(comma + 1).Trim();
            // Blank lines are skipped, and an assembly given with no namespace is kept under "".
            if (0 == ns.Length && 0 == asm.Length) continue;
            Assembly a = 0 == asm.Length ? typeof(object).Assembly : LoadAssemblyByName(asm);
            list.Add(new KeyValuePair<string, AssemblyMetaDataCache>(ns, Globals.CCCheck(a)));
        }
        return null != given ? ac : SaveObject(list);
    }

    public static Type _IsType(tagGCHANDLE* ac, char* cp) {
        UsingList list = GetSavedObject(ac) as UsingList;
        string name = new string(cp);
        if (null != list)
            foreach (var u in list) {
                // For each entry, the qualified name is tried before the name as written, and the
                // first entry in list order that finds a type wins. With ("System", mscorlib),
                // "String" finds "System.String".
                Type t = u.Value.FindType(Qualify(u.Key, name)) ?? u.Value.FindType(name);
                if (null != t) return t;
            }
        return null;
    }

    public static bool _IsNamespace(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name) {
        UsingList list = GetSavedObject(ac) as UsingList;
        string n = new string(name);
        if (null != list)
            foreach (var u in list)
                if (u.Value.IsNamespace(Qualify(u.Key, n)) || u.Value.IsNamespace(n)) return true;
        return false;
    }

    //
    //  _IsTypeOrNamespace - over every assembly loaded so far: 1 for a type,
    //  2 for a namespace, 0 for neither.
    //
    public static int _IsTypeOrNamespace(string list) {
        bool ns = false;
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
            AssemblyMetaDataCache c = Globals.CCCheck(a);
            // A type in any assembly wins over a namespace. CCCheck builds a cache for each
            // assembly it passes.
            if (null != c.FindType(list)) return 1;
            ns = ns || c.IsNamespace(list);
        }
        return ns ? 2 : 0;
    }

    public static tagGCHANDLE* _GetMyType(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ptype, tagGCHANDLE* ac, char* name) {
        Type p = GetSavedObject(ptype) as Type;
        // A public nested type of ptype is looked for before the using-list is searched.
        Type t = null == p ? null : p.GetNestedType(new string(name));
        return SaveObject(t ?? _IsType(ac, name));
    }

    //
    //  _SenseSearch - the names in the namespace quns (under each namespace of
    //  the using-list, or as it stands) that begin with cp, sorted.
    //
    public static Pocket* _SenseSearch(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* quns, char* cp) {
        string scope = null == quns ? "" : new string(quns), prefix = null == cp ? "" : new string(cp);
        // The set drops names found under more than one entry.
        SortedSet<string> names = new SortedSet<string>(StringComparer.Ordinal);
        UsingList list = GetSavedObject(ac) as UsingList;
        if (null != list)
            foreach (var u in list) {
                u.Value.AddNames(Qualify(u.Key, scope), prefix, names);
                u.Value.AddNames(scope, prefix, names);
            }
        return ObjectToPock(sdyalog, new List<object>(names).ToArray());
    }

    public static int _ListAllMetaData(sTelsalinInterfaces* sdyalog) {
        int n = 0;
        if (null != Globals.createdCaches)
            foreach (AssemblyMetaDataCache c in Globals.createdCaches.Values) {
                OutputStatusString(sdyalog, 0, c.Assembly.FullName, 0);
                ++n;
            }
        return n;
    }

    public static int _InstallMetaDataForType(sTelsalinInterfaces* sdyalog, string type) {
        // Type.GetType finds a name that is not assembly-qualified only in the calling assembly
        // and mscorlib, so every loaded assembly is tried as well. The first type found is kept.
        Type t = Type.GetType(type);
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            t = t ?? a.GetType(type);
        if (null == t) return 0;
        Globals.CCCheck(t.Assembly);
        return 1;
    }
}
