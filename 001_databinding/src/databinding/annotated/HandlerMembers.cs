using System;
using System.Collections;

namespace Telsalin.Data {
public partial class DataBoundHandler {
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
    return -1 != HandlerIndexOf(value);
  }

  public virtual void Remove(object value) {
    HandlerRemove(_name, -1, value, true);
  }

  public virtual int Add(object value) {
    return HandlerAdd(_name, -1, value, true);
  }

  public virtual void InnerChanged(int index, string name, ArrayList path) {
    throw new NotImplementedException("issue 10: Data binding: .NET controls bound to APL arrays");
  }
}
}
