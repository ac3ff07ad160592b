using System;
using System.Collections.Generic;
using System.Reflection;

//
//  Inspect types and members. Kind bits: 1 method, 2 property,
//  4 field, 8 event, 16 nested class.
//
static unsafe partial class Module1 {
    /// <summary>
    /// FlattenHierarchy adds the public static members of base classes. Inherited instance members
    /// come even without it.
    /// </summary>
    const BindingFlags AllPublic = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    /// <summary>
    /// This is the OR of one bit per kind present, so overloads of one name add nothing more. Kinds
    /// outside these five add 0.
    /// </summary>
    static uint Kinds(MemberInfo[] ms) {
        uint kinds = 0;
        foreach (MemberInfo m in ms)
            kinds |= MemberTypes.Method == m.MemberType ? 1u : MemberTypes.Property == m.MemberType ? 2u : MemberTypes.Field == m.MemberType ? 4u : MemberTypes.Event == m.MemberType ? 8u : MemberTypes.NestedType == m.MemberType ? 16u : 0u;
        return kinds;
    }

    //
    //  _IsMember - the kind bits of the public members of that name; their
    //  handles into list (a field's own, as GetField and SetField take it)
    //  and, in fnsyn, 1 it exists, 2 it takes arguments, 4 it gives a result.
    //
    public static int _IsMember(Type t, object o, char* name, int* fnsyn, tagGCHANDLE** list, int flags) {
        MemberInfo[] ms = t.GetMember(new string(name), AllPublic);
        *fnsyn = 0;
        foreach (MemberInfo m in ms) {
            MethodInfo mi = m as MethodInfo;
            PropertyInfo pi = m as PropertyInfo;
            if (null != mi)
                *fnsyn |= 1 | (0 < mi.GetParameters().Length ? 2 : 0) | (TelsalinNet.Utils.IsVoid(mi.ReturnType) ? 0 : 4);
            else if (null != pi)
                *fnsyn |= 1 | (0 < pi.GetIndexParameters().Length ? 2 : 0) | (pi.CanRead ? 4 : 0);
            else
                *fnsyn |= MemberTypes.Field == m.MemberType ? 5 : 1;
        }
        // When all the members are fields, ms[0] alone is saved, because GetField and SetField
        // cast the handle to FieldInfo. Any method or mix of kinds saves the whole array, and no
        // member at all saves null.
        if (null != list) *list = SaveObject(0 == ms.Length ? null : 4 == Kinds(ms) ? ms[0] : (object)ms);
        return (int)Kinds(ms);
    }

    public static int _IsEvent(Type t, char* name) {
        return null != t.GetEvent(new string(name)) ? 1 : 0;
    }

    public static uint _GetMemberFlags(tagGCHANDLE* handle, char* name, ulong len) {
        return Kinds(((Type)GetSavedObject(handle)).GetMember(new string(name, 0, (int)len), AllPublic));
    }

    //
    //  _GetMembers - the names of the members (not constructors nor the
    //  methods behind properties and events), with the nested classes when
    //  classes, the non-public ones when NonPublic, that begin with cp.
    //
    public static Pocket* _GetMembers(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, int classes, int NonPublic, char* cp) {
        Type t = GetSavedType(GetSavedObject(handle), type);
        string prefix = null == cp ? "" : new string(cp);
        SortedSet<string> names = new SortedSet<string>(StringComparer.Ordinal);
        foreach (MemberInfo m in t.GetMembers(AllPublic | (0 != NonPublic ? BindingFlags.NonPublic : 0))) {
            MethodBase mb = m as MethodBase;
            if ((null != mb && (mb.IsSpecialName || mb.IsConstructor)) || (0 == classes && MemberTypes.NestedType == m.MemberType)) continue;
            if (m.Name.StartsWith(prefix, StringComparison.Ordinal)) names.Add(m.Name);
        }
        return ObjectToPock(sdyalog, new List<object>(names).ToArray());
    }

    //
    //  _GetClassTree - (the type and its base classes up to Object) (its
    //  interfaces).
    //
    public static int _GetClassTree(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type, LOCALP* rslt) {
        List<object> classes = new List<object>();
        Type t = GetSavedType(GetSavedObject(handle), type);
        for (Type b = t; null != b; b = b.BaseType) classes.Add(b);
        rslt->p = ObjectToPock(sdyalog, new object[] { classes.ToArray(), t.GetInterfaces() });
        return 1;
    }

    public static int _ClassImplementsMember(tagGCHANDLE* cType, tagGCHANDLE* iType, char* name, ulong n_len) {
        Type c = (Type)GetSavedObject(cType), i = (Type)GetSavedObject(iType);
        string n = new string(name, 0, (int)n_len);
        // GetInterfaceMap is reached only for a class that implements i.
        if (c.IsInterface || !i.IsAssignableFrom(c)) return 0;
        foreach (MethodInfo m in c.GetInterfaceMap(i).InterfaceMethods)
            if (n == (m.IsSpecialName ? m.Name.Substring(m.Name.IndexOf('_') + 1) : m.Name)) return 1;
        return 0;
    }

    //
    //  _FindOverrideTargets - Fn holds (name, number of arguments) of the APL
    //  function; the number of virtual methods of the type that it can override.
    //
    public static uint _FindOverrideTargets(sTelsalinInterfaces* sdyalog, tagGCHANDLE* type, tagGCHANDLE* asms, LOCALP* Fn) {
        object[] fn = (object[])PockToObject(sdyalog, Fn->p);
        uint n = 0;
        foreach (MethodInfo m in ((Type)GetSavedObject(type)).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            if (m.IsVirtual && !m.IsFinal && (m.IsPublic || m.IsFamily || m.IsFamilyOrAssembly) && m.Name == (string)fn[0] && m.GetParameters().Length == System.Convert.ToInt32(fn[1])) ++n;
        return n;
    }

    public static tagGCHANDLE* _GetBaseImplementation(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* type) {
        object o = GetSavedObject(handle);
        return ((Type)GetSavedObject(type)).IsInstanceOfType(o) ? SaveObject(o) : null;
    }

    //
    //  _GetDesc - the name of the type (of the object, or the type that the
    //  handle holds); full: with its assembly.
    //
    public static int _GetDesc(tagGCHANDLE* handle, tagGCHANDLE* type, char* cp, int len, int full) {
        object o = GetSavedObject(handle);
        // The type handle wins; otherwise the object itself when it is a Type, else its runtime
        // type.
        Type t = GetSavedObject(type) as Type ?? o as Type ?? o.GetType();
        string s = 0 != full ? t.AssemblyQualifiedName : t.FullName;
        CopyString(s, cp, (ulong)len);
        // The full length is answered even when cp got less, so a caller can compare it with len
        // to spot truncation. "System.String" with len 10 copies 9 characters and answers 13.
        return s.Length;
    }

    //
    //  _GetMethodDisplayForm - the signatures of the overloads of the named
    //  method, "Result Name(Parameter, ...)"; their count.
    //
    public static int _GetMethodDisplayForm(sTelsalinInterfaces* sdyalog, GetMethodDisplayFormArgs* args) {
        byte* a = (byte*)args;
        // The block holds pointer slots at 0, 8, 16 and 24: the object handle, the type handle,
        // the method name and the result.
        Type t = GetSavedType(GetSavedObject(*(tagGCHANDLE**)a), *(tagGCHANDLE**)(a + 8));
        List<object> forms = new List<object>();
        foreach (MemberInfo m in t.GetMember(new string(*(char**)(a + 16)), MemberTypes.Method, AllPublic)) {
            MethodInfo mi = (MethodInfo)m;
            List<string> ps = new List<string>();
            foreach (ParameterInfo p in mi.GetParameters()) ps.Add(p.ParameterType.Name);
            // Short type names are used, as in "Int32 Parse(String)".
            forms.Add(mi.ReturnType.Name + " " + mi.Name + "(" + string.Join(", ", ps) + ")");
        }
        (*(LOCALP**)(a + 24))->p = ObjectToPock(sdyalog, forms.ToArray());
        return forms.Count;
    }
}
