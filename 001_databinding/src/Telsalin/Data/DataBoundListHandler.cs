/*
 * Exposes a named bound vector as a WinForms-style IList and IBindingList. Indexing, adding,
 * removing, clearing and searching each forward to the base handler's methods, always passing the
 * list's own _name. Mutating calls pass raise as true, so the base calls OnChanged here. OnChanged
 * reports every change as one whole-list Reset on ListChanged and then runs the
 * DoCollectionChangedEventReset hook. Count reads the row count the base keeps, and enumeration
 * fetches items lazily through DataEnumerator.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection.Emit;

namespace Telsalin.Data
{
  public class DataBoundListHandler : DataBoundHandler, IList, IBindingList {
    public virtual event ListChangedEventHandler ListChanged {
      add {
        onListChanged = (ListChangedEventHandler)Delegate.Combine(onListChanged, value);
      }
      remove {
        onListChanged = (ListChangedEventHandler)Delegate.Remove(onListChanged, value);
      }
    }

    /// <summary>
    /// Stored as 0 or 1; any nonzero value reads back as true.
    /// </summary>
    private int _BindAllowEdit;

    /// <summary>
    /// A prebuilt Reset notification for position 0; OnChanged builds fresh arguments instead of
    /// using it.
    /// </summary>
    public ListChangedEventArgs resetEvent = 
    new ListChangedEventArgs(ListChangedType.Reset, 0);

    public ListChangedEventHandler onListChanged;

    /// <summary>
    /// Returns the bound name, where the base returns the handler itself.
    /// </summary>
    internal override object Tag()
{
      return _name;
    }

    /// <summary>
    /// The index and name are ignored: even a single-item set is reported as a full Reset. The hook
    /// below runs whether or not anyone subscribed.
    /// </summary>
    public override void OnChanged(int index, string name) {
      if (onListChanged != null) {
        ListChangedEventArgs aa = new ListChangedEventArgs(
        ListChangedType.Reset, 
        0);
        
        onListChanged(this, aa);
      }
      DoCollectionChangedEventReset();
    }

    /// <summary>
    /// The getter always returns null and the setter discards its value.
    /// </summary>
    public object BoundValue{
      get {
        return (null);
      }
      set {
      }
    }

    public bool BindAllowEdit {
      get {
        return (_BindAllowEdit == 0 ? false : true);
      }
      set {
        _BindAllowEdit = (value ? 1 : 0);
      }
    }

    public virtual bool AllowEdit {
      get {
        return (_BindAllowEdit == 0 ? false : true);
      }
    }

    public virtual bool AllowNew {
      get {
        return false;
      }
    }

    public virtual bool AllowRemove {
      get {
        return false;
      }
    }

    public virtual bool IsSorted {
      get {
        return false;
      }
    }

    public virtual bool SupportsChangeNotification {
      get {
        return true;
      }
    }

    public virtual bool SupportsSearching {
      get {
        return false;
      }
    }

    public virtual bool SupportsSorting {
      get {
        return false;
      }
    }

    public virtual ListSortDirection SortDirection {
      get {
        return ListSortDirection.Ascending;
      }
    }

    public virtual PropertyDescriptor SortProperty {
      get {
        return null;
      }
    }

    public virtual void AddIndex(PropertyDescriptor prop)
{
    }

    public virtual object AddNew()
{
      return null;
    }

    public virtual void ApplySort(
      PropertyDescriptor property,
      ListSortDirection direction )
{
    }

    public virtual int Find(PropertyDescriptor property, object key)
{
      return -1;
    }

    public virtual void RemoveIndex(PropertyDescriptor property)
{
    }

    public virtual void RemoveSort()
{
    }

    public virtual bool IsFixedSize {
      get {
        return false;
      }
    }

    public virtual bool IsReadOnly {
      get {
        return true;
      }
    }

    /// <summary>
    /// The setter always asks for notifications, but the base raises them only when the bind call
    /// returns nonzero.
    /// </summary>
    public virtual object this[int index] {

      get {
        return HandlerGetItem(_name, index);
      }
      set {
        HandlerSetItem(_name, index, value, true);
      }
    }

    /// <summary>
    /// Index -1 appends. The bind call's result is returned; when it is -1 the base leaves _rows
    /// unchanged.
    /// </summary>
    public virtual int Add(object value)
{
      return HandlerAdd(_name, -1, value, true);
    }

    public virtual void Insert(int index, object value)
{
      HandlerAdd(_name, index, value, true);
    }

    /// <summary>
    /// Index -1 leaves locating the value to the bind call, while RemoveAt passes a null value and
    /// an explicit index.
    /// </summary>
    public virtual void Remove(object value)
{
      HandlerRemove(_name, -1, value, true);
    }

    public virtual void RemoveAt(int index)
{
      HandlerRemove(_name, index, null, true);
    }

    /// <summary>
    /// Replaces the whole named value with null. HandlerReplace sets _rows to the bind call's
    /// result and raises both notifications.
    /// </summary>
    public virtual void Clear()
{
      HandlerReplace(_name, null);
    }

    /// <summary>
    /// HandlerIndexOf answers -1 for null without calling across, so Contains(null) is false.
    /// </summary>
    public virtual bool Contains(object value)
{
      return -1 != HandlerIndexOf(value);
    }

    public virtual int IndexOf(object value)
{
      return HandlerIndexOf(value);
    }

    public virtual void DoCollectionChangedEventReset()
{
    }

    /// <summary>
    /// The cached count is kept up to date by the base add, remove and replace methods, not
    /// re-queried here.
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

    public virtual void CopyTo(Array array, int index)
{
    }

    /// <summary>
    /// The count is captured now, so rows added during enumeration are not visited.
    /// </summary>
    public virtual IEnumerator GetEnumerator()
{
      return new DataEnumerator(Count, this);
    }
  }
}
