// Does the interpreter's part: takes the table of entry points that the bridge hands on and
// calls its entries through their function pointers.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host {
    public static object CallBridge(string method, params object[] args) {
        return typeof(AppDomainThunksImplementation).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
    }

    /// <summary>
    /// The bridge's table of entry points, as the interpreter receives it.
    /// </summary>
    public static IntPtr Table { get { return (IntPtr)(long)CallBridge("GetThunksAndStick"); } }

    public static IntPtr Slot(string name) {
        // Each entry is read at the offset of the tagDelegates field of the same name.
        return Marshal.ReadIntPtr(Table, (int)Marshal.OffsetOf(typeof(tagDelegates), name));
    }

    public static T Thunk<T>(string name) {
        // T must match the signature of the entry it wraps.
        return Marshal.GetDelegateForFunctionPointer<T>(Slot(name));
    }
}
