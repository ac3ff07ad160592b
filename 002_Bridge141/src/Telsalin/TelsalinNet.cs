/*
 * Holds two shared empty arrays and two type tests, plus five attribute classes. Each attribute
 * may be applied only to an assembly and keeps the value its constructor is given in a public
 * field.
 */
using System;
using System.Threading;

namespace TelsalinNet
{
  public class Utils
  {
    /// <summary>
    /// These are shared zero-length arrays, so callers can pass an empty type or argument list
    /// without allocating a new one each time.
    /// </summary>
    public static readonly Type[] EmptyTypeArray = new Type[0];
    public static readonly object[] EmptyObjectArray = new object[0];

    public static bool IsVoid(Type t)
      {
	return t == typeof(void);
      }

    /// <summary>
    /// The test is true for a ThreadAbortException or a subclass of it; it is false for null and
    /// for an exception that only wraps one.
    /// </summary>
    public static bool IsThreadAbortException(Exception e)
      {
	return e is ThreadAbortException;
      }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class TelsalinDebugAttribute : Attribute
  {
    public int Debug;
    public TelsalinDebugAttribute(int debug) { Debug = debug; }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class TelsalinIsolationAttribute : Attribute
  {
    public int Isolation;
    public TelsalinIsolationAttribute(int isolation) { Isolation = isolation; }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class TelsalinCommandLineAttribute : Attribute
  {
    public string CommandLine;
    public TelsalinCommandLineAttribute(string cmdline) { CommandLine = cmdline; }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class TelsalinSourceFileAttribute : Attribute
  {
    public string SourceFile;
    public TelsalinSourceFileAttribute(string file) { SourceFile = file; }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class BinaryAttribute : Attribute
  {
    public byte[] Data;
    public BinaryAttribute(byte[] data) { Data = data; }
  }
}
