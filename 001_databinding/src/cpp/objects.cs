/*
 * Turns handles and APL values into reflection calls: it creates objects, calls methods and base
 * constructors, and reads and writes properties, fields and the default indexer. Most entries
 * decode their APL arguments with ArgsOf. Match then picks, among the candidates whose parameter
 * count fits, the one whose parameters ConvertArg can take every argument for, and the converted
 * array it returns is what gets invoked. Entries given a struct pointer read its members at fixed
 * byte offsets. Results go back as saved handles, as APL values written into a LOCALP, or as 1 or
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

//
//  Create objects, call them, get and set properties and fields. The
//  blocks are read by the offsets of the stand-in's table.
//
static unsafe partial class Module1 {
    /// <summary>
    /// A null LOCALP or a null value means no arguments; otherwise the value is cast to object[],
    /// so a single argument must still arrive as a one-element vector.
    /// </summary>
    static object[] ArgsOf(sTelsalinInterfaces* sdyalog, LOCALP* lp) {
        return (null == lp || null == lp->p) ? new object[0] : (object[])PockToObject(sdyalog, lp->p);
    }

    /// <summary>
    /// An indexer's index parameters count as its parameters, so Match can rank indexed properties,
    /// methods and constructors the same way; any other member is cast to MethodBase.
    /// </summary>
    static ParameterInfo[] Params(MemberInfo m) {
        PropertyInfo p = m as PropertyInfo;
        return null != p ? p.GetIndexParameters() : ((MethodBase)m).GetParameters();
    }

    //
    //  ConvertArg - the APL value as the parameter type takes it: as it is, a
    //  number that the type holds exactly, a one-character string as a char,
    //  a vector element by element; false where it cannot be.
    //
    static bool ConvertArg(object v, Type p, out object r) {
        r = v;
        // A by-ref parameter is matched on the type it refers to.
        if (p.IsByRef) p = p.GetElementType();
        // null fits a reference type or a Nullable<T>, but not a plain value type.
        if (null == v) return !p.IsValueType || null != Nullable.GetUnderlyingType(p);
        if (p.IsInstanceOfType(v)) return true;
        Type u = Nullable.GetUnderlyingType(p) ?? p;
        Array a = v as Array;
        if (u.IsEnum) {
            // The value is first converted to the enum's underlying type and then wrapped; for
            // example, 2 aimed at an int-based enum becomes that enum's member with value 2.
            if (!ConvertArg(v, Enum.GetUnderlyingType(u), out r)) return false;
            r = Enum.ToObject(u, r);
            return true;
        }
        if (u == typeof(char) && v is string && 1 == ((string)v).Length) {
            r = ((string)v)[0];
            return true;
        }
        if (u.IsPrimitive && v.GetType().IsPrimitive) {
            try {
                // The round trip proves nothing was lost: 3.0 to int gives 3, and 3 back to double
                // equals 3.0, so it fits; 3.5 rounds to 4, 4.0 is not 3.5, so it fails; 300 to
                // byte overflows and also fails.
                r = System.Convert.ChangeType(v, u);
                return System.Convert.ChangeType(r, v.GetType()).Equals(v);
            } catch (Exception e) when (e is OverflowException || e is InvalidCastException) {
                return false;
            }
        }
        // Only one-dimensional arrays to one-dimensional types; each element is converted
        // recursively, and one element that fails makes the whole argument fail.
        if (u.IsArray && null != a && 1 == a.Rank && 1 == u.GetArrayRank()) {
            Array d = Array.CreateInstance(u.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; ++i) {
                object e;
                if (!ConvertArg(a.GetValue(i), u.GetElementType(), out e)) return false;
                d.SetValue(e, i);
            }
            r = d;
            return true;
        }
        return false;
    }

    //
    //  Match - of the members (methods, constructors or indexed properties),
    //  the one whose parameters the arguments fit, those that take them as
    //  they are first; null where none has as many parameters, and
    //  TelsalinNoConversionException where none of those takes the arguments.
    //
    static MemberInfo Match(IEnumerable<MemberInfo> members, object[] args, out object[] converted) {
        // counted remembers the last member whose parameter count matched; it names the member in
        // the exception.
        MemberInfo best = null, counted = null;
        int bestScore = -1;
        converted = null;
        foreach (MemberInfo m in members) {
            ParameterInfo[] ps = Params(m);
            if (ps.Length != args.Length) continue;
            counted = m;
            object[] c = new object[args.Length];
            int score = 0;
            bool ok = true;
            // The loop stops at the first argument that does not convert.
            for (int i = 0; ok && i < ps.Length; ++i) {
                ok = ConvertArg(args[i], ps[i].ParameterType, out c[i]);
                // An exact type match scores 2 and an assignable one scores 1. With "x",
                // Append(string) scores 2 and beats Append(object), which scores 1.
                if (null != args[i] && ps[i].ParameterType == args[i].GetType()) score += 2;
                else if (ps[i].ParameterType.IsInstanceOfType(args[i])) score += 1;
            }
            // The strict > keeps the earlier member on a tie.
            if (ok && score > bestScore) {
                best = m;
                bestScore = score;
                converted = c;
            }
        }
        // This separates the two failures: no member with this many parameters answers null, while
        // members that have the count but cannot take the arguments throw.
        if (null == best && null != counted)
            throw new TelsalinNoConversionException("The arguments do not convert to the parameters of " + counted.Name);
        return best;
    }

    /// <summary>
    /// Because it goes through Match, a member with the right count but unconvertible arguments
    /// throws instead of answering false; false means only that the count differs.
    /// </summary>
    static bool Fits(MemberInfo m, object[] args, out object[] converted) {
        return null != Match(new MemberInfo[] { m }, args, out converted);
    }

    public static tagGCHANDLE* _Load(sTelsalinInterfaces* sdyalog, tagGCHANDLE* ac, char* name, tagGCHANDLE* type, LOCALP* Args, int flags) {
        // A saved Type handle is used first; otherwise the name is resolved through the using-list
        // ac.
        Type t = GetSavedObject(type) as Type ?? _IsType(ac, name);
        object[] argv = ArgsOf(sdyalog, Args), c;
        if (null == t) return null;
        // GetConstructors lists no parameterless constructor for a struct that does not declare
        // one, so Activator makes the default value.
        if (0 == argv.Length && t.IsValueType) return SaveObject(Activator.CreateInstance(t));
        ConstructorInfo ci = (ConstructorInfo)Match(t.GetConstructors(), argv, out c);
        return null == ci ? null : SaveObject(ci.Invoke(c));
    }

    //
    //  _GetConstructors - the public constructors; flags: 1 one takes no
    //  arguments, 2 one takes some.
    //
    public static tagGCHANDLE* _GetConstructors(tagGCHANDLE* type, int* flags) {
        // A type with both kinds of constructor gets flags 3.
        ConstructorInfo[] cs = ((Type)GetSavedObject(type)).GetConstructors();
        *flags = 0;
        foreach (ConstructorInfo c in cs)
            *flags |= 0 == c.GetParameters().Length ? 1 : 2;
        return SaveObject(cs);
    }

    //
    //  _ExecuteMethod - the named method of the object (or of the type, when
    //  static), chosen by the arguments; its result into the result slot. An
    //  exception from the call is saved into the exception slot; answers 0.
    //
    public static int _ExecuteMethod(sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) {
        byte* a = (byte*)args;
        // The object handle is at offset 0, the type handle at 8, the name at 16, the arguments at
        // 24, the result LOCALP at 32 and the exception slot at 40.
        object o = GetSavedObject(*(tagGCHANDLE**)a), r;
        Type t = GetSavedType(o, *(tagGCHANDLE**)(a + 8));
        object[] c;
        // Instance methods are searched only when there is an object, so a call on a type alone
        // can only pick static methods.
        BindingFlags bf = BindingFlags.Public | BindingFlags.Static | (null == o ? 0 : BindingFlags.Instance);
        MethodInfo m = (MethodInfo)Match(t.GetMember(new string(*(char**)(a + 16)), MemberTypes.Method, bf), ArgsOf(sdyalog, *(LOCALP**)(a + 24)), out c);
        if (null == m) return 0;
        try {
            r = m.Invoke(m.IsStatic ? null : o, c);
        } catch (TargetInvocationException e) {
            *(tagGCHANDLE**)(a + 40) = SaveObject(e.InnerException);
            return 0;
        }
        (*(LOCALP**)(a + 32))->p = TelsalinNet.Utils.IsVoid(m.ReturnType) ? null : ObjectToPock(sdyalog, r);
        return 1;
    }

    //
    //  _CallBaseConstructor - runs the chosen base constructor on the object.
    //
    public static int _CallBaseConstructor(sTelsalinInterfaces* sdyalog, ExecuteMethodArgs* args) {
        byte* a = (byte*)args;
        // The constructor to run is saved at offset 48.
        ConstructorInfo ci = (ConstructorInfo)GetSavedObject(*(tagGCHANDLE**)(a + 48));
        object[] c;
        if (!Fits(ci, ArgsOf(sdyalog, *(LOCALP**)(a + 24)), out c)) return 0;
        try {
            // Invoking a ConstructorInfo with a target runs it on that existing object instead of
            // making a new one.
            ci.Invoke(GetSavedObject(*(tagGCHANDLE**)a), c);
        } catch (TargetInvocationException e) {
            *(tagGCHANDLE**)(a + 40) = SaveObject(e.InnerException);
            return 0;
        }
        return 1;
    }

    static int FindMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl, IEnumerable<MemberInfo> members) {
        object[] c;
        // The arguments are at offset 16 and the chosen member's handle goes to offset 24;
        // SaveObject is still called when nothing matched, and the answer is then 0.
        MemberInfo m = Match(members, ArgsOf(sdyalog, *(LOCALP**)((byte*)from_apl + 16)), out c);
        *(tagGCHANDLE**)((byte*)from_apl + 24) = SaveObject(m);
        return null == m ? 0 : 1;
    }

    static MemberInfo[] Named(tagNET_FROM_APL* from_apl, MemberTypes kind) {
        // The type handle is at offset 0 and the member name at 8.
        Type t = (Type)GetSavedObject(*(tagGCHANDLE**)from_apl);
        return t.GetMember(new string(*(char**)((byte*)from_apl + 8)), kind, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
    }

    public static int _FindMethodMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        return FindMatch(sdyalog, from_apl, Named(from_apl, MemberTypes.Method));
    }

    public static int _FindBaseConstructorMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        List<MemberInfo> cs = new List<MemberInfo>();
        foreach (ConstructorInfo c in ((Type)GetSavedObject(*(tagGCHANDLE**)from_apl)).GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            if (c.IsPublic || c.IsFamily || c.IsFamilyOrAssembly) cs.Add(c);
        return FindMatch(sdyalog, from_apl, cs);
    }

    public static int _FindPropMatch(sTelsalinInterfaces* sdyalog, tagNET_FROM_APL* from_apl) {
        return FindMatch(sdyalog, from_apl, Named(from_apl, MemberTypes.Property));
    }

    //
    //  Properties and fields: args holds the index arguments in and the value
    //  out; to set, the value (indexable: the index arguments and the value).
    //
    public static int _GetProperty(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) {
        MethodInfo m = ((PropertyInfo)GetSavedObject(method)).GetGetMethod();
        object[] c;
        // On success the index arguments in args are replaced by the property's value.
        if (!Fits(m, ArgsOf(sdyalog, args), out c)) return 0;
        args->p = ObjectToPock(sdyalog, m.Invoke(GetSavedObject(handle), c));
        return 1;
    }

    public static int _SetProperty(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags, int indexable) {
        MethodInfo m = ((PropertyInfo)GetSavedObject(method)).GetSetMethod();
        object[] c;
        object v = PockToObject(sdyalog, args->p);
        // When indexable, v must be an array of the index arguments followed by the value, the
        // order the setter's parameters take them.
        if (!Fits(m, 0 != indexable ? (object[])v : new object[] { v }, out c)) return 0;
        m.Invoke(GetSavedObject(handle), c);
        return 1;
    }

    public static int _GetField(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) {
        args->p = ObjectToPock(sdyalog, ((FieldInfo)GetSavedObject(method)).GetValue(GetSavedObject(handle)));
        return 1;
    }

    public static int _SetField(sTelsalinInterfaces* sdyalog, tagGCHANDLE* handle, tagGCHANDLE* method, LOCALP* args, int flags) {
        FieldInfo f = (FieldInfo)GetSavedObject(method);
        object v;
        // Unlike the property entries, a failed conversion throws here instead of answering 0.
        if (!ConvertArg(PockToObject(sdyalog, args->p), f.FieldType, out v))
            throw new TelsalinNoConversionException("The value does not convert to the field " + f.Name);
        f.SetValue(GetSavedObject(handle), v);
        return 1;
    }

    //
    //  The default property: the indexer that the type's DefaultMemberAttribute
    //  names.
    //
    static List<MemberInfo> DefaultAccessors(Type t, bool get) {
        List<MemberInfo> ms = new List<MemberInfo>();
        // Overloaded indexers share the one default name, so all their accessors are collected and
        // Match picks one by the arguments.
        foreach (MemberInfo m in t.GetDefaultMembers()) {
            PropertyInfo p = m as PropertyInfo;
            MethodInfo a = null == p ? null : get ? p.GetGetMethod() : p.GetSetMethod();
            if (null != a) ms.Add(a);
        }
        return ms;
    }

    public static void _GetDefaultProperty(sTelsalinInterfaces* sdyalog, object o, Type t, LOCALP* lp) {
        object[] c;
        MethodInfo m = (MethodInfo)Match(DefaultAccessors(t, true), ArgsOf(sdyalog, lp), out c);
        // When no accessor has as many parameters as there are arguments, the value is set to
        // null.
        lp->p = null == m ? null : ObjectToPock(sdyalog, m.Invoke(o, c));
    }

    public static void _SetDefaultProperty(sTelsalinInterfaces* sdyalog, object o, Type t, LOCALP* lp) {
        object[] c;
        MethodInfo m = (MethodInfo)Match(DefaultAccessors(t, false), ArgsOf(sdyalog, lp), out c);
        if (null != m) m.Invoke(o, c);
    }

    //
    //  _FindNetDefaultProp - the default property; fnsyn: 1 it exists, 2 it
    //  takes index arguments, 4 it can be read.
    //
    public static tagGCHANDLE* _FindNetDefaultProp(sTelsalinInterfaces* sdyalog, Type t, uint* fnsyn) {
        *fnsyn = 0;
        // The first property among the default members is used. For List<T>'s Item, which has one
        // index parameter and can be read, fnsyn is 1|2|4 = 7.
        foreach (MemberInfo m in t.GetDefaultMembers()) {
            PropertyInfo p = m as PropertyInfo;
            if (null == p) continue;
            *fnsyn = 1u | (0 < p.GetIndexParameters().Length ? 2u : 0u) | (p.CanRead ? 4u : 0u);
            return SaveObject(p);
        }
        return null;
    }
}
