/*
 * Declares the contracts that connect data-bound collections and rows to a native host through raw
 * pointers, along with delegates, change-notification hooks and an enumeration of change kinds. It
 * also provides a generic enumerator that walks an IList by index and fetches each item only when
 * Current is read.
 */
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

    /// <summary>
    /// MarshalAs U1 sends the deep flag across interop as a one-byte boolean rather than the
    /// default four-byte one.
    /// </summary>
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

    /// <summary>
    /// The result is also marshalled as a one-byte boolean, matching the other interop booleans
    /// here.
    /// </summary>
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
    /// <summary>
    /// Zero is the default value of the enum, so an uninitialised field of this type reads as
    /// Nothing.
    /// </summary>
    Nothing = 0
  }

  //------------------------------------------------------------------------------------------//

  public partial class GenericDataEnumerator<T> : System.Collections.Generic.IEnumerator<T>
  {
    /// <summary>
    /// The item is read from the list on first access and cached until MoveNext or Reset clears it.
    /// Reading before the first MoveNext indexes the list at -1.
    /// </summary>
    T System.Collections.Generic.IEnumerator<T>.Current { get { if( current == null ) current = list[index] ; return (T)current ; } }

    public virtual object Current { get { return ( (System.Collections.Generic.IEnumerator<T>)this ).Current ; } }

    /// <summary>
    /// The count is taken once, so items added to the list afterwards are not visited.
    /// </summary>
    internal GenericDataEnumerator( IList _list ) { list = _list ; count = _list.Count ; Reset() ; }

    [ return: MarshalAs( UnmanagedType.U1 ) ]
    public virtual bool MoveNext() { index = Math.Min( count , 1 + index ) ; current = null ; return index < count ; }

    public virtual void Reset() { index = -1 ; current = null ; }

    protected virtual void Dispose( [ MarshalAs( UnmanagedType.U1 ) ] bool disposing ) { }

    /// <summary>
    /// Derived enumerators release resources by overriding Dispose(bool).
    /// </summary>
    public void Dispose() { Dispose( true ) ; GC.SuppressFinalize( this ) ; }
  }
}
