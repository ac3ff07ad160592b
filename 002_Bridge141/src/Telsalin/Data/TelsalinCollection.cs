/*
 * Exposes a handler's rows as a list that makes row objects only when an index is first read, and
 * caches them by token and, on demand, by position. Count comes from _rows rather than from the
 * caches. Inserts, writes and clears are passed to the handler by collection name. The handler's
 * notifications (ManyChanged, OnChanged) either drop the caches or tell rows already made to send
 * change events. Init must run before any row is read, because it creates the token cache. Nested
 * collections pass inner change events up to their parent and build a pick vector of row/column
 * pairs along the parent chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Telsalin.Data
{
public partial class TelsalinCollection<T>: DataBoundHandler, IHandlerNotify, ITelsalinCollection, IList<T>, IList, INotifyPropertyChanged
                              where T: ITelsalinRow, new()

{
	static TelsalinCollection()
	{
		// The counter that the indexer takes row tokens from starts at 1.
		_token = 1;
	}

	public DataBoundNamespaceReference @ref {
			// Each read builds a new reference from the current id and token; nothing is cached.
			get { return new DataBoundNamespaceReference(_id,base._token); }
		}
	public event InnerCollectionChangedEventHandler CellsChanged
	{
		add {
			onInnerCollectionChanged = (InnerCollectionChangedEventHandler)Delegate.Combine(onInnerCollectionChanged, value);
		}
		remove {
			onInnerCollectionChanged = (InnerCollectionChangedEventHandler)Delegate.Remove(onInnerCollectionChanged, value);
		}
	}
	public override int Count
	{
		get { return _rows; }
	}
	public virtual bool IsReadOnly
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return true; }
	}
	public override bool IsSynchronized
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return false; }
	}
	public override object SyncRoot
	{
		get { return this; }
	}
	T IList<T>.this[int index]
	{
		// A missing index gets a new T, which is initialised with this collection and the index,
		// given the next token, and stored in both caches; _made counts these. A second read of
		// the same index returns the cached object.
		get {
			T row;
			if (!RowsByIndex().TryGetValue(index, out row))
			{
				row = new T();
				row.RowInit(this, index);
				long token = _token++;
				row.SetToken(token);
				_RowsByToken.Add(row.GetToken(), row);
				RowsByIndex().Add(index, row);
				_made++;
			}
			return row;
		}
		set {
			// Writes go to the handler by name; the cached row object is not replaced here.
			HandlerSetItem(_name, index, value, false);
		}
	}
	public virtual object this[int index]
	{
		get { return ((IList<T>)this)[index]; }
	}
	public virtual bool IsFixedSize
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return false; }
	}
	public virtual event PropertyChangedEventHandler PropertyChanged
	{
		add {
			onPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(onPropertyChanged, value);
		}
		remove {
			onPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(onPropertyChanged, value);
		}
	}
	void InitDictionary()
	{
		// Starts a fresh token cache sized to Count and zeroes the made-row count; the index cache
		// is left as it is.
		_RowsByToken = new Dictionary<long, T>(Count);
		_made = 0;
	}
	void ResetRowsByIndex()
	{
		var rbi=_RowsByIndex;
		if (null!=rbi)
		{
			rbi.Clear();
			_RowsByIndex = null;
		}
	}
	// Dictionary is a relatively time-consuming data structure,
	// so this method is used to create it only on demand
	Dictionary<int, T> RowsByIndex()
	{
		// The cache is rebuilt from the token cache, keyed by each row's current GetRow value. If
		// two rows report the same number, Dictionary.Add throws.
		if (_RowsByIndex == null)
		{ //The dictionary doesn't exist
			_RowsByIndex = new Dictionary<int, T>(Count);
			foreach (var pair in _RowsByToken)
			{
				T value=pair.Value;
				_RowsByIndex.Add(value.GetRow(), pair.Value);
			}
		}
		return _RowsByIndex;
	}
	/// <summary>
	/// Moves every cached row above the deleted position down by one. For example, with del_row 2,
	/// rows 3 and 4 become 2 and 3, while rows 0 to 2 keep their numbers.
	/// </summary>
	void UpdateRowsForDelete(int del_row)
	{
		int i;
		T row,row_in_list;

		foreach (var pair in _RowsByToken)
		{
			row_in_list = pair.Value;
			i = row_in_list.GetRow();
			if (i>del_row)
			{
				row=pair.Value;
				row.SetRow(i-1);
			}
		}
	}

	/// <summary>
	/// Returns 1 when a subscriber received the event and 0 otherwise; unlike
	/// InnerCollectionChanged, it never forwards to the parent.
	/// </summary>
	int RaiseInnerCollectionChanged(InnerCollectionChangedArgs args)
	{
		if (null != onInnerCollectionChanged)
		{
			args.SourceName=_name;
			onInnerCollectionChanged(this,args);
			return 1;
		}
		return 0;
	}
	public virtual void InnerCollectionChanged(InnerCollectionChangedArgs args)
	{
		// With no subscriber here, the args go to the parent, which does the same, so the event
		// climbs until some level has a subscriber or there is no parent. SourceName is set only
		// at the level that raises it.
		if (null != onInnerCollectionChanged)
		{
			args.SourceName=_name;
			onInnerCollectionChanged(this,args);
		}
		else
		{
			ITelsalinCollection pn=GetParentCollection();
			if (null!=pn)
			{
				pn.InnerCollectionChanged(args);
			}
		}

	}
	void InnerCollectionChanged(InnerCollectionChangedType why,object path)
	{
		InnerCollectionChangedArgs args=new InnerCollectionChangedArgs(why,path);
		InnerCollectionChanged(args);
	}
	void OuterCollectionChanged()
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	bool RemoveBy(int index)
	{
		// Reading through the indexer makes and caches the row if it did not exist yet.
		return RemoveBy(((IList<T>)this)[index],index);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	bool RemoveBy(T value)
	{
		return RemoveBy(value,value.GetRow());
	}


	internal override object Tag()
	{
		return _name;
	}
	public virtual unsafe void Init(sTelsalinInterfaces* sdyalog,DATA_HANDLER_INFO* info)
	{
		// The name and the handler setup values are read at fixed byte offsets in the info block.
		_name=new string((char*)((byte*)(info)+76));
		HandlerInit(sdyalog,(tagGCHANDLE*)*(int*)((byte*)info+20),*(int*)((byte*)info+4),*(int*)((byte*)info+8),*(int*)((byte*)info+28),*(int*)((byte*)info+32),_name);
		var parent=_parent;
		// Only nested collections take the parent's id and token and the source row and column
		// they came from.
		if (null!=parent)
		{
			_id=parent._id;
			base._token=parent._token;
			_source_row=*(int*)((byte*)info+36);
			_source_col=*(int*)((byte*)info+40);
		}
		// The token cache is created after HandlerInit, so its capacity uses Count as it stands at
		// that point.
		_RowsByToken = new Dictionary<long, T>(Count);
		_made = 0;
	}
	public virtual DataBoundHandler GetHandler()
	{
		return this;
	}
	public virtual ITelsalinCollection GetParentCollection()
	{
		return _parent_collection;
	}
	public virtual void SetParentCollection(ITelsalinCollection value)
	{
		_parent_collection=value;
	}
	/// <summary>
	/// Writes the parent chain's pairs first, then this level's row and column, and returns the
	/// number of ints written. For example, a child with source row 2 and column 5 whose parent
	/// writes nothing writes 2,5 and returns 2.
	/// </summary>
	public virtual unsafe int GetPickVector(int* pick)
	{
		int row;
		int* p=pick;
		var pc=_parent_collection;

		if (null!=pc)
		{
			p += pc.GetPickVector(pick);
		}
		row=_source_row;
		if(-1!=row)
		{
			*p=row;	// <Index num>
			p++;
			*p=_source_col; // <col num>
			p++;
		}
		return (int)(p-pick);
	}
	public virtual void Clear()
	{
		HandlerReplace(_name,null);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool Contains(T value)
	{
		// Relies on the row's own reported position, so any row whose GetRow is not -1 counts as
		// contained.
		return -1 == GenericIndexOf( value) ? false : true;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Contains(object value)
	{
		return -1 == IndexOf( value) ? false : true;
	}
	public virtual void CopyTo(T[] dst, int index)
	{

	}

	public virtual void CopyTo(Array dst, int index)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool Remove(T value)
	{
		T row=value;
		return RemoveBy(row,row.GetRow());
	}
	public override void Remove(object value)
	{
		T row=(T)value;
		RemoveBy(row,row.GetRow());
	}
	public virtual int GenericIndexOf(T value)
	{
		return value.GetRow();
	}
	int IList<T>.IndexOf(T value)
	{
		return GenericIndexOf(value);
	}
	public virtual void GenericInsert(int index,T value)
	{
		HandlerAdd(_name,index,value,false);
	}
	void IList<T>.Insert(int index,T value)
	{
		GenericInsert(index,value);
	}
	public virtual void GenericRemoveAt(int index)
	{
		RemoveBy(((IList<T>)this)[index],index);
	}
	void IList<T>.RemoveAt(int index)
	{
		GenericRemoveAt(index);
	}
	public virtual int IndexOf(object value)
	{
		// A value of another type gives -1 rather than a cast exception.
		if (!typeof(T).IsInstanceOfType(value))
		{
			return -1;
		}
		return GenericIndexOf((T)value);
	}
	public virtual void Insert(int index,object value)
	{
		HandlerAdd(_name,index,value,false);
	}
	public virtual void RemoveAt(int index) //NB. This is 0 based
	{
		RemoveBy(((IList<T>)this)[index],index);
	}
	public override int Add(object value)
	{
		// The returned index is the row number the value reports after CollectionAdd.
		CollectionAdd((T)value);
		T row=(T)value;
		return row.GetRow();
	}

	public virtual new IEnumerator<T> GetEnumerator()
	{
		return new GenericDataEnumerator<T>(this);
	}
	public virtual IEnumerator EnumerableGetEnumerator()
	{
		return GetEnumerator();
	}
	IEnumerator IEnumerable.GetEnumerator()
	{
		return EnumerableGetEnumerator();
	}
	public virtual void DoCollectionChangedEventReset()
	{
	}
	public virtual void DoCollectionChangedEventAdd(T item)
	{
	}
	public virtual void DoCollectionChangedEventRemove(T item)
	{
	}
	public void OnPropertyChanged(string name)
	{
		if (null != onPropertyChanged)
		{
			onPropertyChanged(this,new PropertyChangedEventArgs(name));
		}
	}
	public void Reset(int count)
	{
		// Drops every cached row, so later reads make fresh row objects; subclasses react through
		// DoCollectionChangedEventReset.
		_rows = count;
		_RowsByToken.Clear();
		var rbi=_RowsByIndex;
		if (null!=rbi)
		{
			rbi.Clear();
			_RowsByIndex = null;
		}
		_RowsByToken = new Dictionary<long, T>(Count);
		_made = 0;
		DoCollectionChangedEventReset();
	}
	public void DoChanged(ITelsalinRow row,string name)
	{
		row.SendChanged(name);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool ManyChanged(int new_count,int[] indices,string name)
	{

		// A negative count means the count is unchanged. A different count resets everything. With
		// a null index list, only rows already in the index cache are told, and rows never read
		// are skipped. Listed indices are read through the indexer, which makes each row if
		// needed. Always returns true.
		if (new_count<0)
			new_count = Count;

		if (new_count != Count)
		{
			Reset(new_count);

		}
		else
		{
			if(null==indices)
			{
				var rbi=_RowsByIndex;
				if (null!=rbi)
				{
					foreach(var row in rbi)
					{
						row.Value.SendChanged(name);
					}
				}
			}
			else
			{
				int i;
				for(i=0;i<indices.Length;i++)
				{
					int index = indices[i];
					((ITelsalinRow)(this[index])).SendChanged(name);
				}
			}
		}
		return true;
	}
	public override void OnChanged(int index, string name)
	{
		// Ignores the index and the name and signals a full reset.
		DoCollectionChangedEventReset();
	}
}
}
