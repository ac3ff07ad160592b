/*
 * Loads a companion assembly by a fixed name, asking for the same version as the executing
 * assembly. The attempt happens once, and any failure is swallowed.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Telsalin.Data {
public class TelsalinDataAssemblyLoader {
    private static Assembly ass = null;

    private static int tried = 0;

    internal static Assembly Load() {
      AssemblyName myAssName = null;
      AssemblyName thisAssName = null;
      // The flag is set before trying, so after a failed load every later call returns null
      // without retrying.
      if (tried == 0) {
        tried = 1;
        try {
          thisAssName = Assembly.GetExecutingAssembly().GetName();
          myAssName = new AssemblyName();
          myAssName.Name = "dyalogdata4.5";
          myAssName.Version = thisAssName.Version;
          ass = Assembly.Load(myAssName);
        } catch (Exception) {
        }
      }
      return ass;
    }
  }
}
