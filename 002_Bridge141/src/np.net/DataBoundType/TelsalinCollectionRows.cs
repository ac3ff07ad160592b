using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telsalin.Data
{
public partial class TelsalinCollection<T>
{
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
	bool RemoveBy(T value, int index)
	{
		throw new NotImplementedException("issue 10: Data binding: .NET controls bound to APL arrays");
	}
	void CollectionAdd(T value)
	{
		throw new NotImplementedException("issue 10: Data binding: .NET controls bound to APL arrays");
	}
}
}
