/*
 * Represents one row of a bound collection as an object that raises PropertyChanged. Each
 * property's value is cached with a dirty flag, sized from the descriptor MyProperties returns.
 * ItemArray builds a copy of the values, and its deep form fills in missing values and flattens
 * nested collections and rows into plain arrays. A deep copy can be frozen as detached values, and
 * SendChanged marks every property stale and notifies listeners.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Telsalin.Data
{
  public partial class TelsalinDataObservableRow : INotifyPropertyChanged,
ITelsalinRow {

    private PropertyChangedEventHandler onPropertyChanged;

    internal ITelsalinCollection _collection;

    public virtual event PropertyChangedEventHandler PropertyChanged {
      add {
        onPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(onPropertyChanged, value);
      }
      remove {
        onPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(onPropertyChanged, value);
      }
    }

    protected int _row;

    /// <summary>
    /// Kept as a plain value; only the getter and setter below touch it.
    /// </summary>
    protected long _token;

    protected bool[] _prop_dirty;

    protected object[] _prop_value;

    private object[] _detached_values;

    public virtual TelsalinRowPropertyDescriptor MyProperties() {
      return null;
    }

    /// <summary>
    /// The cache arrays are created only on the first call, so moving a row to a new index or
    /// collection keeps its cached values and dirty flags. The constructor already calls this, so
    /// MyProperties must return a descriptor at construction time.
    /// </summary>
    public virtual void RowInit(ITelsalinCollection collection,
int row)

    {
      _row = row;
      _collection = collection;
      if (_prop_dirty == null) {
        TelsalinRowPropertyDescriptor prop = MyProperties();
        _prop_dirty = new bool[prop._prop_names.Length];
        _prop_value = new object[prop._prop_names.Length];
        for (int i = 0; i < prop._prop_names.Length; ++i) {
          _prop_dirty[i] = true;
        }
      }
    }

    public TelsalinDataObservableRow() {
      RowInit(null, -1);
    }

    public virtual int GetRow() {
      return _row;
    }

    public virtual void SetRow(int row) {
      _row = row;
    }

    public virtual long GetToken() {
      return _token;
    }

    public virtual void SetToken(long token) {
      _token = token;
    }

    /// <summary>
    /// The copy is shallow, so callers can change its slots without touching the cache. In deep
    /// mode, missing values are fetched into the copy only. A nested collection becomes a
    /// two-dimensional array sized from its first row's shallow width: two rows of three properties
    /// give object[2,3], and an empty collection gives object[0,0]. A nested row becomes its own
    /// deep array.
    /// </summary>
    public virtual object[] ItemArray(bool deep) {
      // clones the rows by creating a new object with refs to fields
      object[] row = (object[])_prop_value.Clone();
      if (deep) {
        TelsalinRowPropertyDescriptor prop = MyProperties();
        for (int i = 0; i < row.Length; ++i) {
          //
          // fetch values we havnt seen before
          //
          if (row[i] == null) {
            row[i] = GetItem(i, prop._prop_names[i], prop._prop_types[i]);
          }
          //
          // for nested datasets , we need to perform a deep clone as well.
          //
          if (row[i] is ITelsalinCollection) {
            ITelsalinCollection t = ((ITelsalinCollection)(row
            [i]));
            IList tt = t as IList;
            int cols;
            if (tt.Count != 0) {
              cols = (tt[0] as ITelsalinRow).ItemArray(false).Length;
            
            } else {
              cols = 0;
            }
            object[,] val = new object[tt.Count, cols];
            //
            // flatten all rows nested inside this collection-value
            // 
            for (int rowI = 0; rowI < tt.Count; ++rowI) {
              ITelsalinRow drow = (tt[rowI]) as ITelsalinRow;

              object[] tv = drow.ItemArray(true);
              for (int colI = 0; colI < cols; ++colI) {
                val[rowI, colI] = tv[colI];
              
              }
            }
            row[i] = val;
          } else {
            ITelsalinRow trow = row[i] as ITelsalinRow;
            if (trow != null) {
              row[i] = trow.ItemArray(true);
          
            }
          }
        }
      }
      return row;
    }

    /// <summary>
    /// Freezes a deep copy; GetDetachedValues returns it, or builds a fresh deep copy when none was
    /// saved.
    /// </summary>
    public virtual void SaveDetachedValues() {
      _detached_values = ItemArray(true);
    }

    public virtual object[] GetDetachedValues() {
      return _detached_values == null ? 
      ItemArray(true) : _detached_values;
    }

    public void OnPropertyChanged(string name) {
      if (onPropertyChanged != null) {
        onPropertyChanged(
        this, new PropertyChangedEventArgs(name));
      }
    }

    /// <summary>
    /// The argument is ignored. Every property is marked dirty and announced by name, and a cached
    /// value that implements IHandlerNotify is told with ManyChanged(-1, null, null).
    /// </summary>
    public virtual void SendChanged(string _name) {
      TelsalinRowPropertyDescriptor props = MyProperties();
      for (int i = 0; i < props._prop_names.Length; ++i) {
        _prop_dirty[i] = true;
        string name = props._prop_names[i];
        if (onPropertyChanged != null) {
          onPropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        //
        // callback in case the property is a handler
        // rarely used since an update in the sub-tree would
        // will raise again from the inner object
        //
        IHandlerNotify v = _prop_value[i] as IHandlerNotify;
        if (v != null) {
          v.ManyChanged(-1, null, null);
        }
      }
    }
  }
}
