/*
 * Walks a handler's items by position, fetching each one only when Current is read. The count is
 * fixed when the enumerator is built.
 */
using Telsalin.Data;
using System;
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
        // A null item is fetched again on every access, since null also means not yet loaded.
        if (current == null) {
          current = comm.HandlerGetItem(comm._name, index);
        }
        return current;
      }
    }

    /// <summary>Advances the iterator to the next available element.</summary>
    public virtual bool MoveNext() {
      // Clamped at count, so calls past the end keep returning false and do not move further.
      index = Math.Min(count, index + 1);
      current = null;
      return index < count;
    }

    public virtual void Reset() {
      index = -1;
      current = null;
    }
  }
}
