/*
 * Defines the exception raised when a by-reference value would change type or shape. It also
 * defines a comparer that orders indices by the values they select.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Telsalin
{
#pragma warning disable 1591

  public class ByRefException : Exception
  {
    public ByRefException() : base("Attempt to change type or shape of value")
      {}
    public ByRefException(string msg) : base(msg)
      {}
  }

  class RefComparer : IComparer
  {
    private object[] Refs;
    private object[] Pair;
    private MethodInfo LessThan;
    private MethodInfo GreaterThan;

    public RefComparer(object[] refs,MethodInfo lt,MethodInfo gt)
      {
	Refs=refs;
	LessThan=lt;
	GreaterThan=gt;
	Pair=new object[2];
      }

    /// <summary>
    /// Both methods are invoked with a null target, so they must be static, and their results must
    /// be convertible with Convert.ToInt32. Pair is reused on every call.
    /// </summary>
    public virtual int Compare(object x,object y)
      {
	// x and y are indices, not values: Compare(2,0) compares Refs[2] with Refs[0].
	Pair[0]=Refs[Convert.ToInt32(x)];
	Pair[1]=Refs[Convert.ToInt32(y)];

	if(0!=Convert.ToInt32(LessThan.Invoke(null,Pair)))
	  {
	    return -1;
	  }

	if(0==Convert.ToInt32(GreaterThan.Invoke(null,Pair)))
	  {
	    return 0;
	  }

	return +1;
      }
  }
#pragma warning restore 1591
}
