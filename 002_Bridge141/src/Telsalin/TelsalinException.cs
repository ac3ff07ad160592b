using System;

namespace Telsalin
{
  // An APL error as a .NET exception: its error number, message, APL stack and source.
  public class TelsalinException : Exception
  {
    public int Error;
    private string _stack;

    public TelsalinException(int error,string msg,string stack,string source) : base(msg)
      {
	Error=error;
	_stack=stack;
	Source=source;
      }

    public override string StackTrace
      {
	get { return _stack; }
      }
  }
}
