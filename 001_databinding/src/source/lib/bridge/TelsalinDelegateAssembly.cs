using System;
using System.Reflection;
using System.Reflection.Emit;

public class TelsalinDelegateAssembly
{
    static AssemblyBuilder _assembly;
    public static AssemblyBuilder GetAssembly() { return _assembly; }

    static TelsalinDelegateAssembly()
    {
        AssemblyName an = new AssemblyName();
        an.Name = "Telsalin APL Delegate Assembly";

        _assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
    }
}
