/*
 * Adds and removes rows of the collection. Each change goes to the handler first; on removal a
 * nonzero answer means nothing changes, and on an add the handler's answer is the row number. The
 * token and index maps are then updated, and InnerCollectionChanged is raised last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telsalin.Data
{
public partial class TelsalinCollection<T>
{
	/// <summary>
	/// The field is static, so tokens are unique across every TelsalinCollection of the same T, not
	/// per collection.
	/// </summary>
	static long _token;
	Dictionary<long, T> _RowsByToken;
	Dictionary<int, T> _RowsByIndex;
	int _made;
	InnerCollectionChangedEventHandler onInnerCollectionChanged;
	PropertyChangedEventHandler onPropertyChanged;
	ITelsalinCollection _parent_collection;
	int _source_row = -1;
	int _source_col;

	object IList.this[int index]
	{
		get { return this[index]; }
		set { ((IList<T>)this)[index] = (T)value; }
	}
	void ICollection<T>.Add(T value)
	{
		CollectionAdd(value);
	}
	unsafe bool RemoveBy(T value, int index)
	{
		int* pick = stackalloc int[64];
		if (0 != HandlerRemoveRow(index, pick, GetPickVector(pick)))
			return false;
		_RowsByToken.Remove(value.GetToken());
		UpdateRowsForDelete(index);
		ResetRowsByIndex();
		InnerCollectionChanged(InnerCollectionChangedType.RowDeleted, index);
		return true;
	}
	unsafe void CollectionAdd(T value)
	{
		int* pick = stackalloc int[64];
		int row = HandlerAddRow(-1, pick, GetPickVector(pick), value.ItemArray(false));
		value.RowInit(this, row);
		value.SetToken(_token++);
		_RowsByToken.Add(value.GetToken(), value);
		ResetRowsByIndex();
		InnerCollectionChanged(InnerCollectionChangedType.RowInserted, row);
	}
}
}
