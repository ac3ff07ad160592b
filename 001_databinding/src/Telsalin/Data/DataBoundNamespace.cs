/*
 * Maps a bound namespace's named properties onto .NET property-change notification. The descriptor
 * holds parallel name and type arrays that a subclass supplies through MyProperties. The notify
 * handler turns the base handler's change callbacks into PropertyChanged events.
 * DataBoundNamespace adds a per-property value cache with dirty flags. Init sizes that cache from
 * the descriptor, OnChanged marks entries stale, GetItem refetches only stale entries, and SetItem
 * writes through and then caches the value.
 */
using Telsalin.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telsalin.Data
{
  /// <summary>
  /// Entry i of the names array pairs with entry i of the types array, and i is the column index
  /// the value caches use.
  /// </summary>
  public class TelsalinRowPropertyDescriptor
{
    public string[] _prop_names;
    public Type[] _prop_types;
  }
  public class DataBoundPropertyNotifyHandler : DataBoundHandler,
INotifyPropertyChanged
{
    public virtual event PropertyChangedEventHandler PropertyChanged {
      add {
        onPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(onPropertyChanged, value);
      }
      remove {
        onPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(onPropertyChanged, value);
      }
    }

  private PropertyChangedEventHandler onPropertyChanged;

    internal void OnPropertyChanged(string name) {
      if (onPropertyChanged != null) {
        onPropertyChanged(
        this, new PropertyChangedEventArgs(name));
      }
    }

    internal override object Tag()
{
      return _name;
    }

    // property changed signalling

    public override void OnChanged(int index, string name) {
      if (onPropertyChanged != null) {
        onPropertyChanged(
        this, new PropertyChangedEventArgs(name));
      }
    }

    /// <summary>
    /// col and type are unused: each call fetches by name with index -1, without caching.
    /// </summary>
    public Object GetItem(int col, string name, Type type) {
      return HandlerGetItem(name, -1);
    }

    /// <summary>
    /// HandlerReplace raises OnChanged and InnerChanged after the write.
    /// </summary>
    public void SetItem(int col, string name, object value) {
      HandlerReplace(name, value);
    }

    /// <summary>
    /// Init and OnChanged in DataBoundNamespace read _prop_names from this result, so they need a
    /// non-null descriptor.
    /// </summary>
    public virtual TelsalinRowPropertyDescriptor MyProperties() {
      return null;
    }
  }
  public class DataBoundNamespace : DataBoundPropertyNotifyHandler,
ITelsalinCollection {
    /// <summary>
    /// Parallel to _prop_value and to the descriptor's names; true means the cached value must be
    /// fetched again.
    /// </summary>
    private bool[] _prop_dirty;

    // raw values

    private object[] _prop_value;

    internal override object Tag()
{
      // Identifies the namespace by its id and token pair rather than by name.
      return new DataBoundNamespaceReference(_id, _token);
    }

    /// <summary>
    /// Returns an object reference structure for the namespace
    /// </summary>
    public DataBoundNamespaceReference @ref {
      get {
        return new DataBoundNamespaceReference(_id, _token);
      }
    }

    public virtual DataBoundHandler GetHandler()
{
      return this;
    }

    public virtual ITelsalinCollection GetParentCollection()
{
      // external namespace-objects does not have a parent !
      return null;
    }

    public virtual void SetParentCollection(ITelsalinCollection value)
{
      throw new NotSupportedException();
    }

    public virtual void InnerCollectionChanged(
    InnerCollectionChangedArgs args)
{
    }

    /// <summary>
    /// Writes nothing into pick and reports a picking vector of length zero.
    /// </summary>
    public virtual unsafe int GetPickVector(int *pick)
{
      return (0);
    }

    /// <summary>
    /// Each argument is read at a fixed byte offset inside info, and the name is read as a
    /// zero-terminated char string. Every property starts dirty, so its first read fetches. This
    /// must run before GetItem or OnChanged, which index the cache arrays.
    /// </summary>
    public virtual unsafe void Init(sTelsalinInterfaces* sdyalog, DATA_HANDLER_INFO* info)
{
      HandlerInit(sdyalog, (tagGCHANDLE*)*(int*)((byte*)info + 20), *(int*)((byte*)info + 4), *(int*)((byte*)info + 8), *(int*)((byte*)info + 28), *(int*)((byte*)info + 32), new string((char*)((byte*)info + 76)));
      int n = MyProperties()._prop_names.Length;
      _prop_dirty = new bool[n];
      _prop_value = new object[n];
      for (int i = 0; i < n; ++i) {
        _prop_dirty[i] = true;
      }
    }

    /// <summary>
    /// The index is ignored and names not in the descriptor are dropped. With names {"A","B"},
    /// OnChanged(-1, "B") finds i = 1, marks it dirty and raises PropertyChanged("B").
    /// </summary>
    public override void OnChanged(int index, string name) {
      int i = Array.IndexOf(MyProperties()._prop_names, name);
      if (i != -1) {
        _prop_dirty[i] = true;
        OnPropertyChanged(name);
      }
    }

    protected void FixShallowCopy(DataBoundNamespace src) {
      base.FixShallowCopy(src);
    }

    /// <summary>
    /// The first read of a column fetches and caches its value, and later reads return the cache
    /// until OnChanged marks it dirty again.
    /// </summary>
    protected Object GetItem(int col, string name, Type type) {
      if (_prop_dirty[col]) {
        _prop_value[col] = HandlerGetItem(name, -1);
        _prop_dirty[col] = false;
      }
      return _prop_value[col];
    }

    /// <summary>
    /// HandlerReplace triggers OnChanged, which marks the column dirty, so caching the value
    /// afterwards is what lets the next read skip the fetch.
    /// </summary>
    protected void SetItem(int col, string name, object value) {
      HandlerReplace(name, value);
      _prop_value[col] = value;
      _prop_dirty[col] = false;
    }
  }
}
