/*
 * Builds an assembly from an APL workspace through the bridge's emit calls, then loads it to check
 * its metadata, types and members. Export makes the calls in order: NewWorkspace, then
 * NewNamespace for class Calc over the using-list from LoadAssemblies, then EmitFunction,
 * EmitField and EmitEvent on it. After that comes FinalizeNamespace before FinalizeWorkspace, and
 * the resulting file is read by Assembly.LoadFile. Emitted methods run APL functions registered by
 * name, so the registrations must come before those methods are called. Session messages go to
 * Console.Out, which the tests redirect to a StringWriter to check warnings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class EmitTests {
    /// <summary>
    /// Copies the string to unmanaged memory as a NUL-terminated UTF-16 char*, the form the
    /// bridge's string parameters take.
    /// </summary>
    static char* S(string s) { return (char*)Marshal.StringToHGlobalUni(s); }

    /// <summary>
    /// Makes the LOCALP* the bridge takes for values: a LOCALP pointing at a Pocket, which holds a
    /// GCHandle to v.
    /// </summary>
    static LOCALP* V(object v) {
        LOCALP* lp = (LOCALP*)Marshal.AllocHGlobal(sizeof(LOCALP));
        lp->p = Module1.ObjectToPock(null, v);
        return lp;
    }

    // Exports a workspace with the class Calc; answers the saved assembly, loaded from its file.
    static Assembly Export(string name, string version, int flags, string key) {
        string file = Path.Combine(Path.GetTempPath(), name + ".dll");
        tagDYALOGWORKSPACEINFO info = new tagDYALOGWORKSPACEINFO { Name = S(name), File = S(file), CommandLine = S("cmd"), Flags = flags, Debug = 1, KeyFile = S(key) };
        // The version info is a matrix of attribute name and value. NoSuchAttribute matches no
        // attribute, and the first test expects that to be reported to the session.
        info.VerInfoVal = Module1.ObjectToPock(null, new string[,] { { "AssemblyVersionAttribute", version }, { "AssemblyTitleAttribute", "Calculator" }, { "NoSuchAttribute", "x" } });
        tagGCHANDLE* ws = Host.Thunk<del_NewWorkspace>("NewWorkspace")(null, null, &info, 64);
        // NewNamespace gets the workspace, the class name Calc, the comma-separated interface list
        // (just IDisposable) and the using-list handle that LoadAssemblies returns for System.
        tagGCHANDLE* ns = Host.Thunk<del_NewNamespace>("NewNamespace")(null, null, ws, null, null, 1, S("Calc"), S(""), S("IDisposable"), S("calc.apl"), Host.Thunk<del_LoadAssemblies>("LoadAssemblies")(null, null, null, null, S("System")), 0);
        // Each function is given as name, result type, parameter types and APL function name.
        // Add(int, int) returns an int by running CalcAdd. Dispose has a null result type, so it
        // returns nothing, and it takes no parameters.
        Host.Thunk<del_EmitFunction>("EmitFunction")(null, null, ws, ns, V(new object[] { "Add", typeof(int), new object[] { typeof(int), typeof(int) }, "CalcAdd" }));
        Host.Thunk<del_EmitFunction>("EmitFunction")(null, null, ws, ns, V(new object[] { "Dispose", null, new object[0], "CalcDispose" }));
        // Flags 0 makes Total an instance field, where 1 would make it static.
        Host.Thunk<del_EmitField>("EmitField")(null, null, ws, ns, V(new object[] { "Total", typeof(int) }), 0);
        Host.Thunk<del_EmitEvent>("EmitEvent")(null, null, ws, ns, V(new object[] { "Done", typeof(EventHandler) }));
        Host.Thunk<del_FinalizeNamespace>("FinalizeNamespace")(null, null, ns);
        Host.Thunk<del_FinalizeWorkspace>("FinalizeWorkspace")(null, null, ws, null, null, null);
        return Assembly.LoadFile(file);
    }

    [Fact]
    public void ExportAWorkspaceAsAnAssembly() {
        // CalcAdd receives the two arguments as one object[], so Add(2, 3) returns 5.
        Module1.RegisterAplFunction("CalcAdd", a => (int)a[0] + (int)a[1]);
        Module1.RegisterAplFunction("CalcDispose", a => null);
        TextWriter console = Console.Out;
        StringWriter session = new StringWriter();
        // Captures what Export writes to the session so the missing-attribute warning can be
        // checked.
        Console.SetOut(session);
        Assembly a = Export("CalcWs", "1.2.3.4", 0, "");
        Console.SetOut(console);
        Assert.Contains("\"NoSuchAttribute\" could not be found", session.ToString());
        Assert.Equal(new Version(1, 2, 3, 4), a.GetName().Version);
        Assert.Equal("Calculator", a.GetCustomAttribute<AssemblyTitleAttribute>().Title);
        // The command line from the workspace info is kept in a TelsalinCommandLineAttribute on
        // the assembly.
        Assert.Equal("cmd", ((TelsalinNet.TelsalinCommandLineAttribute)a.GetCustomAttributes(typeof(TelsalinNet.TelsalinCommandLineAttribute), false)[0]).CommandLine);

        Type calc = a.GetType("Calc");
        object c = Activator.CreateInstance(calc);
        Assert.Equal(5, calc.GetMethod("Add").Invoke(c, new object[] { 2, 3 }));
        ((IDisposable)c).Dispose();
        Assert.NotNull(calc.GetField("Total"));
        int done = 0;
        calc.GetEvent("Done").AddEventHandler(c, (EventHandler)((s, e) => ++done));
        // RaiseEvent gets the event name and the handler's arguments as one object[] of sender and
        // EventArgs. The delegate added above counts the call.
        fixed (char* n = "Done") Host.Thunk<del_RaiseEvent>("RaiseEvent")(null, null, Module1.SaveObject(c), n, V(new object[] { c, EventArgs.Empty }));
        Assert.Equal(1, done);
    }

    [Fact]
    public void VersionWarningsFlagsAndUnsavedWorkspaces() {
        TextWriter console = Console.Out;
        StringWriter session = new StringWriter();
        Console.SetOut(session);
        Assert.Equal(new Version(0, 0, 0, 0), Export("CalcBad", "1.x", 1, "").GetName().Version);
        Console.SetOut(console);
        Assert.Contains("Invalid AssemblyVersionAttribute \"1.x\"", session.ToString());

        string key = Path.GetTempFileName();
        // A fresh 1024-bit RSA key pair is written as a CSP blob. With flags 64 and this key file
        // the assembly is strong-named, so its public key token has 8 bytes.
        File.WriteAllBytes(key, new System.Security.Cryptography.RSACryptoServiceProvider(1024).ExportCspBlob(true));
        Assert.Equal(8, Export("CalcSigned", "1.0.0.0", 64, key).GetName().GetPublicKeyToken().Length);

        // This workspace is never finalized, and after ClearAppDomain its handle yields no object.
        tagDYALOGWORKSPACEINFO info = new tagDYALOGWORKSPACEINFO { Name = S("Unsaved"), File = S("Unsaved.dll") };
        tagGCHANDLE* ws = Host.Thunk<del_NewWorkspace>("NewWorkspace")(null, null, &info, 64);
        Host.Thunk<del_ClearAppDomain>("ClearAppDomain")(null, null);
        Assert.Null(Module1.GetSavedObject(ws));
    }
}
