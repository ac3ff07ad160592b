/*
 * Exception that carries only a message, passed straight to the base Exception.
 */
using System;

class TelsalinNoConversionException : Exception
{
  public TelsalinNoConversionException(string msg) : base(msg)
    {}
}
