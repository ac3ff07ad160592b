/*
 * Drives object creation, method calls, property and field access, and overload matching through
 * the bridge's entry points. Arguments go in as pockets from Module1.ObjectToPock inside LOCALP
 * blocks built by Args, and type names resolve under a using list that LoadAssemblies builds from
 * newline-separated namespaces. Call returns the saved exception instead of a result when
 * ExecuteMethod reports failure, so tests can assert on exception types without catching. Find
 * fills a tagNET_FROM_APL block, picks the matching entry point by name and returns the matched
 * member handle that GetProperty and CallBaseConstructor later take.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

public unsafe class ObjectTests {
    /// <summary>
    /// The block lives on the unmanaged heap through AllocHGlobal, so its address stays valid after
    /// this method returns and across the calls it is passed to.
    /// </summary>
    static LOCALP* Args(params object[] args) {
        LOCALP* lp = (LOCALP*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(LOCALP));
        lp->p = Module1.ObjectToPock(null, args);
        return lp;
    }

    /// <summary>
    /// Each call builds a new list of three namespaces; no existing list is passed to extend.
    /// </summary>
    static tagGCHANDLE* Using() {
        fixed (char* u = "System.Text\nSystem\nSystem.Runtime.InteropServices.ComTypes")
            return Host.Thunk<del_LoadAssemblies>("LoadAssemblies")(null, null, null, null, u);
    }

    /// <summary>
    /// Creates an instance of the named type, offering args to its constructors; the first test
    /// shows TelsalinNoConversionException when no constructor takes the values, as with 3.5 for
    /// StringBuilder.
    /// </summary>
    static tagGCHANDLE* Load(string name, params object[] args) {
        fixed (char* n = name)
            return Host.Thunk<del_Load>("Load")(null, null, Using(), n, null, Args(args));
    }

    // The member handle that IsMember hands back for the name.
    static tagGCHANDLE* Member(tagGCHANDLE* o, tagGCHANDLE* type, string name) {
        int fnsyn;
        tagGCHANDLE* list;
        // Either o or type may be null: an object handle looks up instance members such as a
        // FILETIME field, a type handle static ones such as Math.PI.
        fixed (char* n = name) Host.Thunk<del_IsMember>("IsMember")(null, null, o, type, n, &fnsyn, &list, 0);
        return list;
    }

    // Calls the method; answers its result, or the exception that it threw.
    static object Call(tagGCHANDLE* o, Type t, string name, params object[] args) {
        ExecuteMethodArgs a;
        LOCALP result;
        fixed (char* n = name) {
            Module1.FillExecuteMethodArgs(&a, o, Module1.SaveObject(t), n, Args(args), &result, null);
            if (0 == Host.Thunk<del_ExecuteMethod>("ExecuteMethod")(null, null, &a))
                return Module1.GetSavedObject(Module1.ExecuteMethodException(&a));
        }
        // On success the result pocket is unpacked; Append, which returns its own builder, comes
        // back as the same instance.
        return Module1.PockToObject(null, result.p);
    }

    static tagGCHANDLE* Find(string thunk, Type t, string name, params object[] args) {
        tagNET_FROM_APL f;
        fixed (char* n = name) {
            Module1.FillNetFromApl(&f, Module1.SaveObject(t), n, Args(args));
            // String == compares contents; any name other than the first two falls through to
            // FindMethodMatch.
            if ("FindPropMatch" == thunk) Host.Thunk<del_FindPropMatch>(thunk)(null, null, &f);
            else if ("FindBaseConstructorMatch" == thunk) Host.Thunk<del_FindBaseConstructorMatch>(thunk)(null, null, &f);
            else Host.Thunk<del_FindMethodMatch>(thunk)(null, null, &f);
        }
        // The match is null when no member fits the arguments, as with Abs given two of them.
        return Module1.NetFromAplMatch(&f);
    }

    [Fact]
    public void CreateObjectsAndCallThem() {
        tagGCHANDLE* sb = Load("StringBuilder", "ab");
        Assert.Equal("", Module1.GetSavedObject(Load("StringBuilder")).ToString());
        Call(sb, null, "Append", "x");
        Assert.Same(Module1.GetSavedObject(sb), Call(sb, null, "Append", 'y'));
        Assert.Equal("abxy", Call(sb, null, "ToString"));

        // Overload choice follows the values: two ints give the int 4, while an int with a double
        // gives 4.5.
        Assert.Equal(4, Call(null, typeof(Math), "Max", 3, 4));
        Assert.Equal(4.5, Call(null, typeof(Math), "Max", 3, 4.5));
        Assert.IsType<FormatException>(Call(null, typeof(int), "Parse", "x"));
        Assert.Throws<TelsalinNoConversionException>(() => Load("StringBuilder", 3.5));

        // The StringBuilder is created without running any constructor, so the base constructor
        // matched for one string can run on it; with null type and name, the ctor handle alone
        // says what to call.
        object o = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(StringBuilder));
        tagGCHANDLE* ctor = Find("FindBaseConstructorMatch", typeof(StringBuilder), "", "base");
        ExecuteMethodArgs a;
        Module1.FillExecuteMethodArgs(&a, Module1.SaveObject(o), null, null, Args("base"), null, ctor);
        Assert.Equal(1, Host.Thunk<del_CallBaseConstructor>("CallBaseConstructor")(null, null, &a));
        Assert.Equal("base", o.ToString());
    }

    [Fact]
    public void PropertiesFieldsAndDefaultProperty() {
        tagGCHANDLE* sb = Load("StringBuilder", "abcd");
        tagGCHANDLE* length = Find("FindPropMatch", typeof(StringBuilder), "Length");
        LOCALP* lp = Args();
        // The same LOCALP carries the empty argument list in and the property value out.
        Assert.Equal(1, Host.Thunk<del_GetProperty>("GetProperty")(null, null, sb, length, lp));
        Assert.Equal(4, Module1.PockToObject(null, lp->p));
        // Setting Length to 2 trims abcd to ab.
        lp->p = Module1.ObjectToPock(null, 2);
        Host.Thunk<del_SetProperty>("SetProperty")(null, null, sb, length, lp, 0);
        Assert.Equal("ab", Module1.GetSavedObject(sb).ToString());

        tagGCHANDLE* math;
        fixed (char* n = "Math") Host.Thunk<del_IsType>("IsType")(null, null, Using(), n, &math);
        Host.Thunk<del_GetField>("GetField")(null, null, null, Member(null, math, "PI"), lp);
        Assert.Equal(Math.PI, Module1.PockToObject(null, lp->p));
        // FILETIME is a struct; the field set through the handle is seen when read back through
        // that handle, and the double 7.0 is converted to the field's integer type.
        tagGCHANDLE* time = Load("FILETIME"), low = Member(time, null, "dwLowDateTime");
        lp->p = Module1.ObjectToPock(null, 7.0);
        Host.Thunk<del_SetField>("SetField")(null, null, time, low, lp);
        Host.Thunk<del_GetField>("GetField")(null, null, time, low, lp);
        Assert.Equal(7, Module1.PockToObject(null, lp->p));

        List<int> list = new List<int> { 1, 2 };
        tagGCHANDLE* h = Module1.SaveObject(list);
        uint fnsyn;
        Host.Thunk<del_FindNetDefaultProp>("FindNetDefaultProp")(null, null, h, null, &fnsyn);
        Assert.Equal(7u, fnsyn);
        // The index comes first and the value last: Args(1, 42) sets element 1 to 42, which
        // GetDefaultProperty reads back through a LOCALP holding only the index.
        Host.Thunk<del_SetDefaultProperty>("SetDefaultProperty")(null, null, h, null, Args(1, 42));
        lp = Args(1);
        Host.Thunk<del_GetDefaultProperty>("GetDefaultProperty")(null, null, h, null, lp);
        Assert.Equal(42, Module1.PockToObject(null, lp->p));
    }

    [Fact]
    public void OverloadsAndConversions() {
        // The result's runtime type is checked so that the int overload of Abs, not only the value
        // 3, is required.
        Assert.Equal(typeof(int), Call(null, typeof(Math), "Abs", -3).GetType());
        Assert.Equal(3.5, Call(null, typeof(Math), "Abs", -3.5));
        // A one-character string is accepted where a char is expected.
        Assert.Equal(true, Call(null, typeof(char), "IsDigit", "5"));
        // The inner object array is converted to bytes; 300 does not fit a byte, so the next call
        // fails with TelsalinNoConversionException.
        Assert.Equal("01-02-FF", Call(null, typeof(BitConverter), "ToString", new object[] { new object[] { 1, 2, 255 } }));
        Assert.Throws<TelsalinNoConversionException>(() => Call(null, typeof(BitConverter), "ToString", new object[] { new object[] { 1, 300 } }));
        // The int 5 is accepted for the StringComparison parameter, and the test expects "a" and
        // "A" to compare equal.
        Assert.Equal(true, Call(null, typeof(string), "Equals", "a", "A", 5));
        // A null argument fits the string parameter of IsNullOrEmpty but none of the value-type
        // parameters of Abs.
        Assert.Equal(true, Call(null, typeof(string), "IsNullOrEmpty", new object[] { null }));
        Assert.Throws<TelsalinNoConversionException>(() => Call(null, typeof(Math), "Abs", new object[] { null }));
        Assert.True(null == Find("FindMethodMatch", typeof(Math), "Abs", 1, 2));
        Assert.True(null != Find("FindMethodMatch", typeof(Math), "Abs", 1));
    }
}
