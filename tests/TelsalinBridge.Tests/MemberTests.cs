/*
 * Checks the bridge's member queries by calling its entry points through Host.Thunk, with each
 * object or type first wrapped into a handle by Module1.SaveObject and each name pinned so its
 * characters pass as a pointer. The helpers at the top each wrap one entry point and return its
 * raw answer. The two tests assert the kinds, flags, name lists, class tree, override targets,
 * base implementations and descriptions those entry points produce. Results that come back as a
 * pocket are turned into managed arrays by Module1.PockToObject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Xunit;

public unsafe class MemberTests {
    /// <summary>
    /// Returns the kind IsMember reports for the name on the object and copies the syntax value it
    /// writes into fnsyn; the member list it also writes is dropped.
    /// </summary>
    static int IsMember(object o, string name, out int fnsyn) {
        int syn;
        tagGCHANDLE* list;
        fixed (char* n = name) {
            int kind = Host.Thunk<del_IsMember>("IsMember")(null, null, Module1.SaveObject(o), null, n, &syn, &list, 0);
            fnsyn = syn;
            return kind;
        }
    }

    /// <summary>
    /// Unlike IsMember, GetMemberFlags takes the name's length as an unsigned count next to its
    /// pointer.
    /// </summary>
    static uint Flags(Type t, string name) {
        fixed (char* n = name) return Host.Thunk<del_GetMemberFlags>("GetMemberFlags")(null, null, Module1.SaveObject(t), n, (ulong)name.Length);
    }

    static bool Implements(Type c, Type i, string name) {
        fixed (char* n = name) return Host.Thunk<del_ClassImplementsMember>("ClassImplementsMember")(null, null, Module1.SaveObject(c), Module1.SaveObject(i), n, (ulong)name.Length);
    }

    /// <summary>
    /// The second test shows that classes set to 1 adds nested types such as Inner and nonPublic
    /// set to 1 adds protected members such as Hook. The prefix filters names: with "C" on
    /// StringBuilder the list is exactly Capacity, Chars, Clear, CopyTo.
    /// </summary>
    static object[] Members(Type t, int classes, int nonPublic, string prefix) {
        fixed (char* cp = prefix) return (object[])Module1.PockToObject(null, Host.Thunk<del_GetMembers>("GetMembers")(null, null, null, Module1.SaveObject(t), classes, nonPublic, cp));
    }

    [Fact]
    public void InspectTypesAndMembers() {
        int fnsyn;
        Button button = new Button();
        Assert.Equal(1, IsMember(new StringBuilder(), "Append", out fnsyn));
        Assert.Equal(7, fnsyn);
        Assert.Equal(2, IsMember(button, "Text", out fnsyn));
        Assert.Equal(5, fnsyn);
        // No fnsyn check follows for the event Click or the unknown name; a name that is not found
        // gives kind 0.
        Assert.Equal(8, IsMember(button, "Click", out fnsyn));
        Assert.Equal(0, IsMember(new List<int>(), "Nothing", out fnsyn));
        Assert.Equal(4u, Flags(typeof(string), "Empty"));
        fixed (char* n = "Click") Assert.Equal(1, Host.Thunk<del_NameIsEvent>("NameIsEvent")(null, null, Module1.SaveObject(button), null, n));

        // The arrays are compared element by element, so both the order and the absence of any
        // other C names are part of the check.
        Assert.Equal(new object[] { "Capacity", "Chars", "Clear", "CopyTo" }, Members(typeof(StringBuilder), 0, 0, "C"));

        LOCALP lp;
        // The pocket written into lp unpacks to an array whose first entry is the chain of classes
        // from Button up to object and whose second is a Type array that includes IDisposable.
        Host.Thunk<del_GetClassTree>("GetClassTree")(null, null, Module1.SaveObject(button), null, &lp);
        object[] tree = (object[])Module1.PockToObject(null, lp.p);
        Assert.Equal(new object[] { typeof(Button), typeof(ButtonBase), typeof(Control), typeof(System.ComponentModel.Component), typeof(MarshalByRefObject), typeof(object) }, tree[0]);
        Assert.Contains(typeof(IDisposable), (Type[])tree[1]);

        Assert.True(Implements(typeof(Button), typeof(IDisposable), "Dispose"));
        Assert.False(Implements(typeof(StringBuilder), typeof(IDisposable), "Dispose"));

        GetMethodDisplayFormArgs a;
        fixed (char* n = "Append") {
            // The args block is filled with the type handle, the name and lp for output; the test
            // only requires the returned value to exceed 10, and the overload texts come back
            // through lp.
            Module1.FillGetMethodDisplayFormArgs(&a, null, Module1.SaveObject(typeof(StringBuilder)), n, &lp);
            Assert.True(10 < Host.Thunk<del_GetMethodDisplayForm>("GetMethodDisplayForm")(null, null, &a));
        }
        Assert.Contains("StringBuilder Append(Char, Int32)", (object[])Module1.PockToObject(null, lp.p));
    }

    /// <summary>
    /// Outer gives the second test a nested public class, a protected virtual method and an
    /// override, on top of a generic base class.
    /// </summary>
    class Outer : List<int> {
        public class Inner { }
        protected virtual void Hook(int a) { }
        public override string ToString() { return "outer"; }
    }

    [Fact]
    public void KindsNonPublicNestedOverridesAndDescriptions() {
        Assert.Equal(16u, Flags(typeof(Outer), "Inner"));
        Assert.Equal(1u, Flags(typeof(Outer), "ToString"));
        Assert.DoesNotContain("Inner", Members(typeof(Outer), 0, 0, "In"));
        Assert.Contains("Inner", Members(typeof(Outer), 1, 0, "In"));
        Assert.DoesNotContain("Hook", Members(typeof(Outer), 0, 0, ""));
        Assert.Contains("Hook", Members(typeof(Outer), 0, 1, ""));

        LOCALP fn;
        // Hook is declared with one parameter; the pair with 1 gives 1 and the pair with 2 gives
        // 0.
        fn.p = Module1.ObjectToPock(null, new object[] { "Hook", 1 });
        Assert.Equal(1u, Host.Thunk<del_FindOverrideTargets>("FindOverrideTargets")(null, null, Module1.SaveObject(typeof(Outer)), null, &fn));
        fn.p = Module1.ObjectToPock(null, new object[] { "Hook", 2 });
        Assert.Equal(0u, Host.Thunk<del_FindOverrideTargets>("FindOverrideTargets")(null, null, Module1.SaveObject(typeof(Outer)), null, &fn));

        tagGCHANDLE* o = Module1.SaveObject(new Outer());
        // A base class of the object's type gives a non-null handle, and an unrelated type such as
        // string gives null.
        Assert.True(null != Host.Thunk<del_GetBaseImplementation>("GetBaseImplementation")(null, null, o, Module1.SaveObject(typeof(List<int>))));
        Assert.True(null == Host.Thunk<del_GetBaseImplementation>("GetBaseImplementation")(null, null, o, Module1.SaveObject(typeof(string))));

        char[] buf = new char[8];
        // With an 8-char buffer GetDesc returns the full length of Outer's FullName but writes
        // only 7 characters plus a null, so a result larger than the buffer shows the text was
        // cut; a last argument of 1 asks for the assembly-qualified name instead.
        fixed (char* cp = buf) Assert.Equal(typeof(Outer).FullName.Length, Host.Thunk<del_GetDesc>("GetDesc")(null, null, o, null, cp, 8, 0));
        Assert.Equal("MemberT\0", new string(buf));
        buf = new char[300];
        fixed (char* cp = buf) Host.Thunk<del_GetDesc>("GetDesc")(null, null, o, null, cp, 300, 1);
        Assert.StartsWith(typeof(Outer).AssemblyQualifiedName + "\0", new string(buf));
    }
}
