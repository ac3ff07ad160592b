/*
 * Carries a change reason, stored as the enum value's name, plus a path and an optional value.
 * None of the constructors set SourceName.
 */
namespace Telsalin.Data
{
  public class InnerCollectionChangedArgs {
    public string Reason;
    public object Path;
    public object Value;
    public string SourceName;

    internal InnerCollectionChangedArgs(
    InnerCollectionChangedType _reason,
    object _path,
    object _value)
{
      Reason = _reason.ToString();
      Path = _path;
      Value = _value;
    }

    internal InnerCollectionChangedArgs(
    InnerCollectionChangedType _reason,
    object _path)
{
      Reason = _reason.ToString();
      Path = _path;
    }

    internal InnerCollectionChangedArgs()
{
    }
  }
}
