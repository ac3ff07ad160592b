/*
 * Creates three run-only dynamic assemblies, for rows, namespaces and handlers, in the type's
 * static constructor. Each is defined in the current AppDomain and has its own name ending in the
 * count suffix. count is set only to 0 in the shown code, so every name ends in _0. The getters
 * hand back the same builders each time.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Telsalin.Data;

public class TelsalinDatabindAssembly {
    private static AssemblyBuilder _row_assembly;

    private static AssemblyBuilder _ns_assembly;

    private static AssemblyBuilder _handler_assembly;

    static int count;

    static TelsalinDatabindAssembly() {
      count = 0;
      CreateAssemblies();
    }

    /// <summary>
    /// One AssemblyName object is renamed between the three definitions instead of making a new one
    /// for each.
    /// </summary>
    private static void CreateAssemblies() {
      AssemblyName a = new AssemblyName();
      a.Name = "Telsalin APL Databinding Rows Assembly_" + count;
      _row_assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(a, 
          AssemblyBuilderAccess.Run);
      a.Name = "Telsalin APL Databinding Namespace Assembly_" + count;
      _ns_assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(a, 
          AssemblyBuilderAccess.Run);
      a.Name = "Telsalin APL Databinding Handler Assembly_" + count;
      _handler_assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(a, 
          AssemblyBuilderAccess.Run);
    }

    public static AssemblyBuilder GetRowAssembly() {
      return (_row_assembly);
    }

    public static AssemblyBuilder GetNSAssembly() {
      return (_ns_assembly);
    }

    public static AssemblyBuilder GetHandlerAssembly() {
      return (_handler_assembly);
    }
  }
