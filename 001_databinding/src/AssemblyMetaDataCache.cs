using System;
using System.Collections.Generic;
using System.Reflection;

//
//  What one loaded assembly offers to lookups: its public types by full
//  name, and its namespaces with every leading part of them.
//
public class AssemblyMetaDataCache {
    public Assembly Assembly;
    Dictionary<string, Type> types = new Dictionary<string, Type>();
    HashSet<string> namespaces = new HashSet<string>();

    public AssemblyMetaDataCache(Assembly ass) {
        Assembly = ass;
        // GetExportedTypes is not supported on dynamic assemblies, so for those every type is
        // listed and the IsVisible check below drops the non-public ones.
        foreach (Type t in ass.IsDynamic ? ass.GetTypes() : ass.GetExportedTypes()) {
            if (!t.IsVisible) continue;
            // A later type with the same full name replaces an earlier one.
            types[t.FullName] = t;
            // Adds the namespace and each leading part: "A.B.C" adds "A.B.C", "A.B" and "A". With
            // no dot left, Max(0, -1) cuts to the empty string, which ends the loop.
            for (string ns = t.Namespace; !string.IsNullOrEmpty(ns); ns = ns.Substring(0, Math.Max(0, ns.LastIndexOf('.'))))
                namespaces.Add(ns);
        }
    }

    public Type FindType(string name) {
        Type t;
        return types.TryGetValue(name, out t) ? t : null;
    }

    public bool IsNamespace(string name) {
        return namespaces.Contains(name);
    }

    //
    //  AddNames - the names of the types and namespaces directly in the
    //  namespace scope ("" for the top) that begin with prefix.
    //
    public void AddNames(string scope, string prefix, ICollection<string> names) {
        foreach (Type t in types.Values)
            if (!t.IsNested && (t.Namespace ?? "") == scope && t.Name.StartsWith(prefix, StringComparison.Ordinal))
                names.Add(t.Name);
        foreach (string ns in namespaces) {
            int dot = ns.LastIndexOf('.');
            string last = ns.Substring(dot + 1);
            // A namespace without a dot lies in the top scope "".
            if ((dot < 0 ? "" : ns.Substring(0, dot)) == scope && last.StartsWith(prefix, StringComparison.Ordinal))
                names.Add(last);
        }
    }
}
