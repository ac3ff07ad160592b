using System;
using System.Reflection;
using System.Reflection.Emit;

public class TelsalinDelegateAssembly
{
  static AssemblyBuilder _assembly;

  public static AssemblyBuilder GetAssembly() 
    { 
      return _assembly; 
    }

  /// <summary>
  /// The static constructor runs once per AppDomain, so every caller of GetAssembly shares this one
  /// dynamic assembly. With AssemblyBuilderAccess.Run it can only be executed, never saved.
  /// </summary>
  static TelsalinDelegateAssembly()
     {
       // A new assembly will be created when the first call-back
       // is compiled.

       AssemblyName AsmName=new AssemblyName();
       AsmName.Name="Telsalin APL Delegate Assembly";

       _assembly = System.AppDomain.CurrentDomain.DefineDynamicAssembly(AsmName,
									AssemblyBuilderAccess.Run);
     }


  public TelsalinDelegateAssembly()
  {}

}
