/*
 * Exercises the bridge's handle table. Objects saved by SaveObject become tagGCHANDLE* handles
 * that can be duplicated, compared, destroyed, disposed and dumped, and a freed slot is handed out
 * again. DupHandle gives a second handle to the same object, so destroying one leaves the other in
 * use. After a garbage collection, Compact is expected to remove event entries whose source was
 * collected.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

public unsafe class HandleTests {
    [Fact]
    public void HandlesThroughTheTable() {
        MemoryStream stream = new MemoryStream();
        tagGCHANDLE* h = Module1.SaveObject(stream);
        tagGCHANDLE* other = Module1.SaveObject("text");

        tagGCHANDLE* dup = Host.Thunk<del_DupHandle>("DupHandle")(null, null, h);
        Assert.True(dup != h);
        // SameReference compares the objects behind two handles: 1 for h and its duplicate, 0 for
        // a different object.
        Assert.Equal(1, Host.Thunk<del_SameReference>("SameReference")(null, null, h, dup));
        Assert.Equal(0, Host.Thunk<del_SameReference>("SameReference")(null, null, h, other));

        Assert.Equal(1, Host.Thunk<del_Destroy>("Destroy")(null, null, h));
        Assert.Equal(0, Host.Thunk<del_InUse>("InUse")(null, null, h));
        Assert.Equal(1, Host.Thunk<del_InUse>("InUse")(null, null, dup));

        tagGCHANDLE*[] both = { dup, other };
        // CallDispose takes an array of handles and its length. It disposes the stream behind dup,
        // so CanRead turns false.
        fixed (tagGCHANDLE** p = both)
            Assert.Equal(1, Host.Thunk<del_CallDispose>("CallDispose")(null, null, p, 2));
        Assert.False(stream.CanRead);

        LOCALP lp;
        // The dump is a matrix whose cells include the saved objects, the stream among them.
        Host.Thunk<del_DumpObjectsToPocket>("DumpObjectsToPocket")(null, null, &lp);
        object[,] dump = (object[,])Module1.PockToObject(null, lp.p);
        Assert.Contains(dump.Cast<object>(), o => o == (object)stream);

        // With 1, the object comes back in a Pocket and its handle is released, so other is no
        // longer in use.
        Pocket* pock = Host.Thunk<del_delObjectToPock>("delObjectToPock")(null, null, other, 1);
        Assert.Equal("text", Module1.PockToObject(null, pock));
        Assert.Equal(0, Host.Thunk<del_InUse>("InUse")(null, null, other));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void HandleEventOfGoneObject() {
        EventDictionary.Add(null, new object(), "Click", null, 0);
    }

    [Fact]
    public void FreedSlotsAreReusedAndCompactDropsWhatIsGone() {
        Host.Thunk<del_BridgeStop>("BridgeStop")(null, null);
        tagGCHANDLE* a = Module1.SaveObject(1), b = Module1.SaveObject(2), c = Module1.SaveObject(3);
        // Destroying a live handle answers 1, while destroying it a second time, or destroying
        // null, answers 0. The next save gets a's slot back.
        Assert.Equal(1, Module1.DestroyHandle(c));
        Assert.Equal(1, Module1.DestroyHandle(a));
        Assert.Equal(0, Module1.DestroyHandle(a));
        Assert.Equal(0, Module1.DestroyHandle(null));
        Assert.True(Module1.SaveObject(4) == a);

        HandleEventOfGoneObject();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // Compact is expected to answer 2. Afterwards no Click entry is left for the gone object,
        // and c's slot holds nothing.
        Assert.Equal(2, Host.Thunk<del_Compact>("Compact")(null, null));
        Assert.Null(EventDictionary.Find(null, null, "Click", 0));
        Assert.Null(Module1.GetSavedObject(c));
    }
}
