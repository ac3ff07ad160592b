using Telsalin.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;


namespace Telsalin.Data {
public partial class DataBoundHandler : IHandlerNotify {
  /// <summary>
  /// The accessors combine into the private field so NeedCallback and InnerChanged can test it for
  /// null to see whether anyone listens.
  /// </summary>
  public event ElementChangedEventHandler ElementChanged {
    add {
      onElementChanged = (ElementChangedEventHandler)Delegate.Combine(onElementChanged, value);
    }
    remove {
      onElementChanged = (ElementChangedEventHandler)Delegate.Remove(onElementChanged, value);
    }
  }

  unsafe private sTelsalinInterfaces * _sdyalog;

  private ElementChangedEventHandler onElementChanged;

  internal int _token;

  internal int _rows;

  internal int _cols;

  internal int _id;

  internal DataBoundHandler _parent;

  internal string _name;

  /// <summary>keeps the new object in sync with the old object.</summary>
  /// <param name="src">the original handler</param>
  unsafe protected void FixShallowCopy(DataBoundHandler src)
  {
    // Copies the identity this handler shares with its source before the sync call, which takes
    // _id and _token by ref and may rewrite them.
    _name = src._name;
    _parent = src._parent;
    _sdyalog = src._sdyalog;
    _id = src._id;
    _token = src._token;
    // The call takes the value by ref, so this is passed through an object variable.
    object v = this;
    Module1.SyncDoDataBind(_sdyalog
        , 5, ref _id, ref _token, null, 0, 0, null, ref v);
  }

  /// <summary>
  /// Counts start at zero. The parent comes from its saved handle only when one is given; otherwise
  /// _parent stays null and this handler ends the notification chain.
  /// </summary>
  unsafe internal DataBoundHandler(sTelsalinInterfaces * _sdyalog, tagGCHANDLE * 
      parent, int id, int token)
  {
    _rows = 0;
    _cols = 0;
    _id = id;
    _token = token;
    _name = null;
    if (parent != null) {
      _parent = ((DataBoundHandler)((Module1.GetSavedObject(parent))));
    }
    this._sdyalog = _sdyalog;
  }

  /// <summary>
  /// Same as above but with sizes and name, through HandlerInit.
  /// </summary>
  unsafe internal DataBoundHandler(sTelsalinInterfaces * _sdyalog, tagGCHANDLE * 
      parent, int id, int token, int rows, int cols, string name)
{
    HandlerInit(_sdyalog, parent, id, token, rows, cols, name);
  }

  /// <summary>
  /// Fields stay at their defaults until HandlerInit runs, as DataBoundNamespace.Init does.
  /// </summary>
  internal DataBoundHandler()
{
  }

  unsafe internal void HandlerInit(sTelsalinInterfaces * sdyalog, tagGCHANDLE * 
      parent, int id, int token, int rows, int cols, string name)
  {
    _rows = rows;
    _cols = cols;
    _id = id;
    _token = token;
    _name = name;
    if (parent != null) {
      _parent = ((DataBoundHandler)((Module1.GetSavedObject(parent))));
    }
    _sdyalog = sdyalog;
  }

  internal DataBoundNamespaceReference GetReference() {
    return new DataBoundNamespaceReference(_id, _token);
  }

  internal int HandlerGetCount() {
    return _rows;
  }

  /// <summary>insert a value into a vector.</summary>
  unsafe internal int HandlerAdd(string name, int i, object value, bool raise) {
    // A handler value is sent as a reference built from its id and token, not as the object
    // itself.
    if (typeof(DataBoundHandler).IsInstanceOfType(value)) {
      Telsalin.Data.DataBoundHandler h = ((DataBoundHandler) (value));
      value = new DataBoundNamespaceReference(h._id, h._token);
    }
    int r = (
      Module1.SyncDoDataBind(
       _sdyalog
      , 1
      , ref _id
      , ref _token
      , null
      , i
      , 0
      , null
      , ref value
      )
    );
    // A result of -1 leaves _rows unchanged; any other result counts as one added element.
    _rows = (_rows + 
      (r == -1 ?
      0 : 1));
    // Listeners are told only when raise is set: this handler first with index -1, then the chain
    // with the returned position r.
    if (raise) {
      OnChanged(-1, null);
      InnerChanged(r, name); // notify both base and parent
    }
    return r;
  }

  /// <summary>removes an item from a vector</summary>
  unsafe internal int HandlerRemove(string name, int i, object value, bool raise) {
    int r =
        Module1.SyncDoDataBind(
         _sdyalog
        , 2
        , ref _id
        , ref _token
        , null
        , i
        , 0
        , null
        , ref value
        );
    // A result of -1 leaves _rows unchanged; any other result counts as one removed element.
    _rows = (_rows - 
      (r == -1 ?
      0 : 1));
    if (raise) {
      OnChanged(-1, null);
      // The chain gets the requested index i, which is -1 when removing by value.
      InnerChanged(i, name); // notify both base and parent
    }
    return r;
  }

  unsafe internal object HandlerGetItem(string name, int i) {
    object retval = null;
    // The result code is not checked; retval stays null if the call writes nothing.
    Module1.SyncDoDataBind(_sdyalog
        , 0, ref _id, ref _token, name, i, 0, null, ref 
        retval);
    return retval;
  }

  unsafe internal void HandlerSetItem(string name, int i, object value, bool raise) {
    // Notification needs both a non-zero result and raise.
    if (Module1.SyncDoDataBind(_sdyalog
      , 3
      , ref _id, ref _token, name, i, 0, null, ref value) != 0 && raise) {
      OnChanged(-1, name);
      InnerChanged(i, name);
    }
  }

  unsafe internal int HandlerIndexOf(object value) {
    // Null is never sent on; it answers -1 at once.
    return (value == null ? -1 : Module1.SyncDoDataBind(_sdyalog
      , 4
      , ref _id, ref _token, null, -1, 0, null, ref value));
  }

  /// <summary>adds a row to a table</summary>
  /// <param name="row_index">location of the row or -1 for atend.</param>
  unsafe internal int HandlerAddRow(int row_index, int * pick, int npick, object 
      value) {
    int v = Module1.SyncDoDataBind(_sdyalog, 11, ref _id, ref 
        _token, row_index, pick, npick, null, ref value);
    // Only a result other than -1 counts as an added row.
    if (v != -1) {
      _rows = (_rows + 1);
    }
    return v;
  }

  /// <summary>removes a row from a table</summary>
  /// <param name="row_index">location of the row or -1 for atend.</param>
  unsafe internal int HandlerRemoveRow(int row_index, int * pick, int npick) {
    object value = null;
    int v =
    Module1.SyncDoDataBind(_sdyalog, 10, ref _id, ref _token
      , row_index, pick, npick, null, ref value);
    // Only a result of exactly 0 counts as a removed row, unlike HandlerRemove, which counts any
    // result but -1.
    if (v == 0) {
      _rows = (_rows - 1);
    }
    return v;
  }

  /// <summary>returns a cell from a table</summary>
  unsafe internal object HandlerGetCell(int * pick, int npick, Type type) {
    object value = null;
    // The row argument is -1; the cell is addressed by the pick vector alone.
    Module1.SyncDoDataBind(_sdyalog, 8, ref _id, ref _token, -
      1, pick, npick, type, ref value);
    return value;
  }

  /// <summary>sets a cell-value in a table</summary>
  /// <param name="pick">is a picking vector</param>
  /// <param name="value">the value to set </param>
  unsafe internal int HandlerSetCell(int * pick, int npick, object value) {
    return Module1.SyncDoDataBind(_sdyalog, 9, ref _id, ref 
        _token, -1, pick, npick, null, ref value);
  }

  /// <summary>indicats whater or not the handler must be notified about a change.
  ///   the computation is based on both this and all parents. If no candidate
  ///   exists the call is recursed to parent.
  /// </summary>
  internal bool NeedCallback() {
    // Walks up the parents and answers true at the first handler with listeners. The parent links
    // must not form a cycle, or this never ends.
    for (Telsalin.Data.DataBoundHandler h = this; h != null; h = h._parent) {
      if (h.onElementChanged != null) {
        return true;
      }
    }
    return false;
  }

  /// <summary>Override to define special scenario for the chaning notify</summary>
  public virtual void InnerChanged(int index, string name) {
    // Skips building the path when nobody on the chain listens.
    if (NeedCallback()) {
      // The path starts empty; each handler on the way up inserts its tag in front.
      InnerChanged(index, name, new ArrayList());
    }
  }

  /// <summary>
  /// The element this handler adds to a change path; subclasses give a name or a reference instead.
  /// </summary>
  internal virtual object Tag() {
    return this;
  }

  public virtual void SetCount(int rows) {
    _rows = rows;
  }

  /// <summary>
  /// The default handles no bulk change and answers false.
  /// </summary>
  public virtual bool ManyChanged(int new_count, int[] indices, string name) {
    return false;
  }

  public virtual void OnChanged(int index, string name) {
  }

  unsafe public object HandlerGetValue(string name) {
    object retval = null;
    Module1.SyncDoDataBind(_sdyalog
        , 0, ref _id, ref _token, name, -1, 0, null, ref retval);
    return retval;
  }

  unsafe public int HandlerReplace(string name, object value) {
    int r = Module1.SyncDoDataBind(_sdyalog
        , 3, ref _id, ref _token, name, -1, 0, null, ref value);
    // The count becomes whatever the replace call returns, and listeners are told whatever that
    // result is.
    _rows = r;
    OnChanged(-1, name);
    InnerChanged(-1, name);
    return r;
  }
}
}
