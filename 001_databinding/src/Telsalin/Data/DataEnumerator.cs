using Telsalin.Data;
using System.Collections;

namespace Telsalin.Data
{
  public class DataEnumerator : IEnumerator {
    private object current;

    private int index;

    private int count;

    private DataBoundHandler comm;

    internal DataEnumerator(int _count, DataBoundHandler _comm)
{
      count = _count;
      comm = _comm;
      Reset();
    }

    public virtual object Current {
      get {
        if (current == null) {
          Telsalin.Data.DataBoundHandler _comm = this.comm;
          current = _comm.HandlerGetItem(_comm
          ._name, index);
        }
        return current;
      }
    }

    /// <summary>Advances the iterator to the next available element.</summary>
    public virtual bool MoveNext() {
      int _index = index + 1;
      int _count = count;
      int min = (_count >= _index ? _index : _count);
      index = min;
      current = null;
      return min < _count;
    }

    public virtual void Reset() {
      index = -1;
      current = null;
    }
  }
}
