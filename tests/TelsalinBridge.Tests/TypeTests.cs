/*
 * Resolves type and namespace names through using lists from LoadAssemblies, whose entries are
 * separated by newlines and may take the form namespace,file to load an assembly. IsType and
 * IsNamespace look names up relative to those entries, and SenseSearch lists names by prefix.
 * Later tests extend a list in place, read failures from the captured console, and check
 * GetMyType, IsTypeOrNamespace, metadata install, type flags and IsInterfaceMethod.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

public unsafe class TypeTests {
    static tagGCHANDLE* Using(string names) {
        fixed (char* n = names) return Host.Thunk<del_LoadAssemblies>("LoadAssemblies")(null, null, null, null, n);
    }

    static Type IsType(tagGCHANDLE* ac, string name) {
        tagGCHANDLE* h;
        fixed (char* n = name) Host.Thunk<del_IsType>("IsType")(null, null, ac, n, &h);
        return Module1.GetSavedObject(h) as Type;
    }

    static bool IsNamespace(tagGCHANDLE* ac, string name) {
        fixed (char* n = name) return Host.Thunk<del_IsNamespace>("IsNamespace")(null, null, ac, n);
    }

    [Fact]
    public void NamesResolveUnderTheUsingList() {
        // Button resolves by short name because System.Windows.Forms is listed, while a full name
        // resolves without its namespace being listed; Text counts as a namespace relative to the
        // listed System, but Sys, a mere prefix, does not.
        tagGCHANDLE* ac = Using("System\nSystem.Windows.Forms,System.Windows.Forms.dll");
        Assert.Same(typeof(Button), IsType(ac, "Button"));
        Assert.Same(typeof(StringBuilder), IsType(ac, "System.Text.StringBuilder"));
        Assert.Null(IsType(ac, "Buton"));
        Assert.True(IsNamespace(ac, "System.Windows"));
        Assert.True(IsNamespace(ac, "Text"));
        Assert.False(IsNamespace(ac, "Sys"));

        Pocket* names;
        fixed (char* cp = "Str") names = Host.Thunk<del_SenseSearch>("SenseSearch")(null, null, ac, null, cp);
        Assert.Contains("StringComparison", (object[])Module1.PockToObject(null, names));

        char[] ebuf = new char[200];
        // A missing file gives 0, and an error text naming it is written into the 200-char buffer.
        fixed (char* file = "Nope.dll") fixed (char* e = ebuf)
            Assert.Equal(0, Host.Thunk<del_LoadAssembly>("LoadAssembly")(null, null, file, 1, e, 200));
        Assert.Contains("Nope", new string(ebuf));
    }

    [Fact]
    public void UsingListsExtendAndLookupsFallBack() {
        tagGCHANDLE* ac = Using("System.IO");
        // Passing the existing list as the fourth argument adds System.Text to it and returns the
        // same handle.
        fixed (char* n = "System.Text") Assert.True(ac == Host.Thunk<del_LoadAssemblies>("LoadAssemblies")(null, null, null, ac, n));
        Assert.Same(typeof(StringBuilder), IsType(ac, "StringBuilder"));

        TextWriter console = Console.Out;
        StringWriter session = new StringWriter();
        Console.SetOut(session);
        // An assembly that cannot be loaded makes LoadAssemblies return null and print a message
        // naming it.
        Assert.True(null == Using("Nowhere,Nowhere.dll"));
        Assert.Contains("Nowhere", session.ToString());

        tagGCHANDLE* env = Module1.SaveObject(typeof(Environment));
        // GetMyType finds SpecialFolder as a nested type of Environment, and File, which
        // Environment does not contain, through the using list.
        fixed (char* n = "SpecialFolder") Assert.Same(typeof(Environment.SpecialFolder), Module1.GetSavedObject(Host.Thunk<del_GetMyType>("GetMyType")(null, null, env, ac, n)));
        fixed (char* n = "File") Assert.Same(typeof(File), Module1.GetSavedObject(Host.Thunk<del_GetMyType>("GetMyType")(null, null, env, ac, n)));

        // No using list is passed: a full type name gives 1, a namespace 2, and a misspelt name 0.
        fixed (char* n = "System.Text.StringBuilder") Assert.Equal(1, Host.Thunk<del_IsTypeOrNamespace>("IsTypeOrNamespace")(null, null, n));
        fixed (char* n = "System.Collections") Assert.Equal(2, Host.Thunk<del_IsTypeOrNamespace>("IsTypeOrNamespace")(null, null, n));
        fixed (char* n = "System.Colections") Assert.Equal(0, Host.Thunk<del_IsTypeOrNamespace>("IsTypeOrNamespace")(null, null, n));

        fixed (char* n = "System.Nothing.Here") Assert.Equal(0, Host.Thunk<del_InstallMetaDataForType>("InstallMetaDataForType")(null, null, n));
        fixed (char* n = "System.Uri") Assert.Equal(1, Host.Thunk<del_InstallMetaDataForType>("InstallMetaDataForType")(null, null, n));
        // The console is still captured here, so the listing must include Uri's assembly name
        // after InstallMetaDataForType succeeded for it.
        Assert.True(Host.Thunk<del_ListAllMetaData>("ListAllMetaData")(null, null) >= 3);
        Assert.Contains(typeof(Uri).Assembly.FullName, session.ToString());
        Console.SetOut(console);
    }

    [Fact]
    public void TypeFlagsAndMethodSyntax() {
        // IDisposable and String give 1 and 2; for StringBuilder, IsInterfaceMethod gives 7, 5 and
        // 0 for the three names.
        Assert.Equal(1u, Host.Thunk<del_GetTypeFlags>("GetTypeFlags")(null, null, IsTypeHandle("System.IDisposable")));
        Assert.Equal(2u, Host.Thunk<del_GetTypeFlags>("GetTypeFlags")(null, null, IsTypeHandle("System.String")));
        tagGCHANDLE* sb = IsTypeHandle("System.Text.StringBuilder");
        fixed (char* n = "EnsureCapacity") Assert.Equal(7, Host.Thunk<del_IsInterfaceMethod>("IsInterfaceMethod")(null, null, sb, n));
        fixed (char* n = "Clear") Assert.Equal(5, Host.Thunk<del_IsInterfaceMethod>("IsInterfaceMethod")(null, null, sb, n));
        fixed (char* n = "Nothing") Assert.Equal(0, Host.Thunk<del_IsInterfaceMethod>("IsInterfaceMethod")(null, null, sb, n));
    }

    /// <summary>
    /// Resolves under a fresh list holding only System and returns the raw handle, not the Type.
    /// </summary>
    static tagGCHANDLE* IsTypeHandle(string name) {
        tagGCHANDLE* h;
        fixed (char* n = name) Host.Thunk<del_IsType>("IsType")(null, null, Using("System"), n, &h);
        return h;
    }
}
