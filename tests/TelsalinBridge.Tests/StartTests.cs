/*
 * Checks the entry-point table and the domain's unload path. The first test requires each
 * tagDelegates slot to be zero exactly when its name is in NoThunk, then fetches the domain handle
 * and stops the bridge. The second registers two disposers, marks the table's first slot and calls
 * unload_domain by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Telsalin.Data.Databinding;
using Xunit;

public unsafe class StartTests {
    class Disposer : INamespaceDisposer {
        public int Calls;
        public void DisposeOfNamespace() { ++Calls; }
    }

    /// <summary>
    /// Names whose slots stay zero; every other field must hold a pointer.
    /// </summary>
    static readonly string[] NoThunk = { "GetBridgeInfo", "GetExceptionMessage", "CreateTypedDelegate", "GetTypeOf", "RunOperator", "RunmOperator", "SetUnicodeTable", "delPockToType", "delPockToTypes" };

    [Fact]
    public void TableHoldsEveryThunkAndIsHandedOn() {
        foreach (FieldInfo f in typeof(tagDelegates).GetFields())
            Assert.True(NoThunk.Contains(f.Name) == (IntPtr.Zero == Host.Slot(f.Name)), f.Name);

        tagGCHANDLE* domain = Host.Thunk<del_GetAppDomainHandle>("GetAppDomainHandle")(null, null);
        Assert.Same(AppDomain.CurrentDomain, Module1.GetSavedObject(domain));

        Host.Thunk<del_BridgeStop>("BridgeStop")(null, null);
        Assert.Equal(0, Host.Thunk<del_InUse>("InUse")(null, null, domain));
    }

    [Fact]
    public void UnloadCallsEveryDisposerAndClearsTheFirstSlot() {
        Disposer a = new Disposer(), b = new Disposer();
        AppDomainThunksImplementation.AddNamespaceToDisposeList(a);
        AppDomainThunksImplementation.AddNamespaceToDisposeList(b);
        *(long*)Host.Table = 1;

        Host.CallBridge("unload_domain", null, EventArgs.Empty);

        Assert.Equal(1, a.Calls);
        Assert.Equal(1, b.Calls);
        // unload_domain sets the first 8 bytes of the table back to zero, which is why 1 was
        // written there first.
        Assert.Equal(0L, *(long*)Host.Table);
    }
}
