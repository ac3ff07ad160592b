using System;
using System.Collections;

namespace Telsalin.Data {
public partial class DataBoundHandler {
  /// <summary>
  /// The locally tracked count, not a fresh query.
  /// </summary>
  public virtual int Count {
    get {
      return _rows;
    }
  }

  public virtual bool IsSynchronized {
    get {
      return false;
    }
  }

  public virtual object SyncRoot {
    get {
      return this;
    }
  }

  public virtual bool Contains(object value) {
    // HandlerIndexOf answers -1 for null, so Contains(null) is false.
    return -1 != HandlerIndexOf(value);
  }

  public virtual void Remove(object value) {
    HandlerRemove(_name, -1, value, true);
  }

  public virtual int Add(object value) {
    return HandlerAdd(_name, -1, value, true);
  }

  /// <summary>raises ElementChanged here and up the parents, the path from
  ///   the base of the APL structure growing with each handler's tag.</summary>
  public virtual void InnerChanged(int index, string name, ArrayList path) {
    // Inserting at 0 keeps the base first: a handler tagged "b" under a parent tagged "a" raises
    // with "b", then the parent raises with "a.b".
    path.Insert(0, Tag());
    if (onElementChanged != null) {
      // Each tag is joined by its ToString.
      onElementChanged(this, new ElementChangedEventArgs(name, string.Join(".", path.ToArray()), path.ToArray(), index));
    }
    if (_parent != null) {
      _parent.InnerChanged(index, name, path);
    }
  }
}
}
