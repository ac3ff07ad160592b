using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Telsalin.Data
{
  //------------------------------------------------------------------------------------------//

  public delegate void ElementChangedEventHandler( object sender , ElementChangedEventArgs e ) ;

  //------------------------------------------------------------------------------------------//

  public interface ITelsalinCollection
  {
    unsafe void
    Init( sTelsalinInterfaces* sdyalog , DATA_HANDLER_INFO* info );

    DataBoundHandler
    GetHandler();

    unsafe int
    GetPickVector( int* pick );

    ITelsalinCollection
    GetParentCollection();

    void
    SetParentCollection( ITelsalinCollection value );

    void
    InnerCollectionChanged( InnerCollectionChangedArgs args );
  }


  //------------------------------------------------------------------------------------------//

  public interface ITelsalinRow
  {
    void
    RowInit( ITelsalinCollection collection , int row );

    int
    GetRow();

    void
    SetRow( int row );

    Int64
    GetToken();

    void
    SetToken( Int64 token );

    void
    SendChanged( string name );

    object[]
    ItemArray( [ MarshalAs( UnmanagedType.U1 ) ] bool deep );

    void
    SaveDetachedValues();

    object[]
    GetDetachedValues();

  }

  //------------------------------------------------------------------------------------------//

  internal interface IHandlerNotify
  {
    void InnerChanged( int index , string name ) ;

    void OnChanged( int index , string name ) ;

    void SetCount( int count ) ;

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    bool ManyChanged( int new_count , int[] indices , string name ) ;
  }

  //------------------------------------------------------------------------------------------//

  public delegate void InnerCollectionChangedEventHandler( object sender , InnerCollectionChangedArgs e ) ;

  //------------------------------------------------------------------------------------------//

  public enum InnerCollectionChangedType :int
  {
    RowInserted = 3 ,
    CellChanged = 2 ,
    RowDeleted = 1 ,
    Nothing = 0
  }

  //------------------------------------------------------------------------------------------//

  public partial class GenericDataEnumerator<T> : System.Collections.Generic.IEnumerator<T>
  {
    T System.Collections.Generic.IEnumerator<T>.Current { get { if( current == null ) current = list[index] ; return (T)current ; } }

    public virtual object Current { get { return ( (System.Collections.Generic.IEnumerator<T>)this ).Current ; } }

    internal GenericDataEnumerator( IList _list ) { list = _list ; count = _list.Count ; Reset() ; }

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    public virtual bool MoveNext() { index = Math.Min( count , 1 + index ) ; current = null ; return index < count ; }

    public virtual void Reset() { index = -1 ; current = null ; }

    protected virtual void Dispose( [ MarshalAs( UnmanagedType.U1 ) ] bool disposing ) { }

    public void Dispose() { Dispose( true ) ; GC.SuppressFinalize( this ) ; }
  }

  //------------------------------------------------------------------------------------------//

  public partial class TelsalinCollection<T> : DataBoundHandler, IHandlerNotify, ITelsalinCollection, IList<T>, ICollection<T>, IEnumerable<T>, IList, ICollection, IEnumerable, INotifyPropertyChanged where T : ITelsalinRow, new()
  {
    static TelsalinCollection() { _token = 1 ; }

    public DataBoundNamespaceReference @ref { get { return new DataBoundNamespaceReference(_id, base._token); } }

    public event InnerCollectionChangedEventHandler CellsChanged { add { onInnerCollectionChanged += value ; } remove { onInnerCollectionChanged -= value ; } }

    public override int Count { get { return _rows ; } }

    public virtual bool IsReadOnly { [ return: MarshalAs( UnmanagedType.U1 ) ] get { return true ; } }

    public override bool IsSynchronized { [ return: MarshalAs( UnmanagedType.U1 ) ] get { return false ; } }

    public override object SyncRoot { get { return this ; } }

    T IList<T>.this[int index]
    {
      get
      {
        T row;
        if( !RowsByIndex().TryGetValue( index , out row ) )
        {
          row = new T() ;
          row.RowInit( this , index ) ;
          row.SetToken( _token++ ) ;
          _RowsByToken.Add( row.GetToken() , row ) ;
          RowsByIndex().Add( index , row ) ;
          _made++ ;
        }
        return row ;
      }
      set { HandlerSetItem( _name , index , value , false ) ; }
    }

    public virtual object this[int index] { get { return ( (IList<T>)this )[index] ; } }

    public virtual bool IsFixedSize { [ return: MarshalAs( UnmanagedType.U1 ) ] get { return false ; } }

    public virtual event PropertyChangedEventHandler PropertyChanged { add { onPropertyChanged += value ; } remove { onPropertyChanged -= value ; } }

    void InitDictionary() { _RowsByToken = new Dictionary<Int64, T>(Count); _made = 0; }

    void ResetRowsByIndex() { if( _RowsByIndex != null ) { _RowsByIndex.Clear() ; _RowsByIndex = null ; } }

    Dictionary<int, T> RowsByIndex()
    { 
      if (_RowsByIndex == null) 
      { 
        _RowsByIndex = new Dictionary<int, T>(Count) ; 
        T row;

        foreach (var nv in _RowsByToken) 
        { 
          row = nv.Value;
          _RowsByIndex.Add(row.GetRow(), nv.Value) ;
          }
        }
      return _RowsByIndex; 
    }

    void UpdateRowsForDelete( int del_row )
    {
      int row_index;
      T update_row;

      foreach (var nv in _RowsByToken)
      {
        update_row = nv.Value;
        row_index = update_row.GetRow();
        if( row_index > del_row )
        {
          T next_row = nv.Value; 
          next_row.SetRow(row_index -1);
   }
      }
    }


    int RaiseInnerCollectionChanged(InnerCollectionChangedArgs args) 
    { 
      if (onInnerCollectionChanged != null)
      {
        args.SourceName = _name;
        onInnerCollectionChanged(this, args) ; return 1;
      }
      return 0;
    }

    public virtual void InnerCollectionChanged( InnerCollectionChangedArgs args )
    {
      if( onInnerCollectionChanged != null )
      {
        args.SourceName = _name ;
        onInnerCollectionChanged( this , args ) ;
      }
      else
      {
        ITelsalinCollection collection = GetParentCollection() ;
        if( collection != null )
          collection.InnerCollectionChanged( args ) ;
      }
    }

    void InnerCollectionChanged( InnerCollectionChangedType why , object path )
    {
      InnerCollectionChangedArgs args = new InnerCollectionChangedArgs( why , path ) ;
      InnerCollectionChanged( args ) ;
    }

    void OuterCollectionChanged() { }

    [return: MarshalAs( UnmanagedType.U1 ) ]
    bool RemoveBy( int index ) { return RemoveBy( RowsByIndex()[index] , index ) ; }

 

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    bool RemoveBy( T value ) { return RemoveBy( value , value.GetRow() ) ; }

    internal override Object Tag() { return _name ; }

    public virtual DataBoundHandler GetHandler() { return this ; }

    public virtual ITelsalinCollection GetParentCollection() { return _parent_collection ; }

    public virtual void SetParentCollection( ITelsalinCollection value ) { _parent_collection = value ; }

    public virtual void Clear() { HandlerReplace( _name , null ) ; }

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    public virtual bool Contains( T value ) { return -1 != GenericIndexOf( value ) ? true : false ; }

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    public override bool Contains( Object value ) { return -1 != IndexOf( value ) ? true : false ; }

    public virtual void CopyTo( T[] dst , int index ) { }

    public virtual void CopyTo( Array dst , int index ) { }

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    public virtual bool Remove( T value ) { T row = value ; return RemoveBy( row , row.GetRow() ) ; }

    public override void Remove( Object value ) { T row = (T)value ; RemoveBy( row , row.GetRow() ) ; }

    public virtual int GenericIndexOf( T value ) { return value.GetRow(); }

    int IList<T>.IndexOf( T value ) { return this.GenericIndexOf( value ) ; }
    public virtual void GenericInsert( int index , T value ) { HandlerAdd( _name , index , value , false ) ; }

    void IList<T>.Insert( int index , T value ) { this.GenericInsert( index , value ) ; }
    public virtual void GenericRemoveAt( int index ) { RemoveBy( RowsByIndex()[index], index ); }

    void IList<T>.RemoveAt( int index ) { this.GenericRemoveAt( index ); }

    public virtual int IndexOf( Object value ) { return typeof( T ).IsInstanceOfType( value ) ? GenericIndexOf( (T)value ) : -1 ; }

    public virtual void Insert( int index , Object value ) { HandlerAdd( _name , index , value , false ) ; }

    public virtual void RemoveAt( int index ) { RemoveBy( RowsByIndex()[index], index ); }

    public override int Add(Object value) { CollectionAdd((T)value); T row = (T)value; return row.GetRow(); }

    public virtual IEnumerator<T> GetEnumerator() { return new GenericDataEnumerator<T>( this ) ; }

    public virtual IEnumerator EnumerableGetEnumerator() { return GetEnumerator() ; }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return EnumerableGetEnumerator() ; }

    public virtual void DoCollectionChangedEventReset() { }

    public virtual void DoCollectionChangedEventAdd(T item) { }

    public virtual void DoCollectionChangedEventRemove(T item) { }
    public void OnPropertyChanged( string name ) { if( onPropertyChanged != null ) onPropertyChanged( this , new PropertyChangedEventArgs( name ) ) ; }

    public void Reset( int count )
    {
      _rows = count ;
      _RowsByToken.Clear() ;
      if (_RowsByIndex != null) {_RowsByIndex.Clear() ; _RowsByIndex = null ; }


      _RowsByToken = new Dictionary<Int64, T>(Count) ;
      _made = 0 ;
      DoCollectionChangedEventReset() ;
    }

    public void DoChanged( ITelsalinRow row , string name ) { row.SendChanged( name ) ; }

    [return: MarshalAs( UnmanagedType.U1 ) ]
    public override bool ManyChanged( int new_count , int[] indices , string name )
    {
      int index;

      if( new_count < 0 )
        new_count = Count ;

      if( new_count != Count )
        Reset( new_count ) ;
      else
      {
        if( null == indices && null != _RowsByIndex )
          foreach( var kent in _RowsByIndex )
            ( (ITelsalinRow)kent.Value ).SendChanged( name ) ;
        else if( null != indices )
          for( int i = 0 ; i < indices.Length ; i++ )
          {
            index = indices[i] ;
            ( (ITelsalinRow)( this[index] ) ).SendChanged( name ) ;
          }
      }
      return true ;
    }

    public override void OnChanged(int index, string name) { DoCollectionChangedEventReset(); }
  }
}
