/*
 * Non-generic comparer that snapshots a sequence and compares items through IComparable. On a tie,
 * it finds each item's first position in the snapshot by a linear Equals scan and orders by
 * those positions, returning 0 if either item is absent. Null or non-IComparable arguments compare
 * as 0.
 */
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;

namespace PandA.Utils.Compare
{
  internal class StableSortComparer<T> : IComparer where T : IComparable {
    
    private readonly List<T> collection;


    internal StableSortComparer( IEnumerable<T> collection ) => this.collection = new List<T>( collection );


    private int FindIndex( IComparable item ) {

      for( int i = 0; i < collection.Count; i++ ) {
        if( Equals( item, collection[ i ] ) ) return i;
      }

      return -1;
    }

    public int Compare( object? x, object? y ) {
      if( x is IComparable a && y is IComparable b ) {

        int result = a.CompareTo( b );
        if( result is not 0 ) return result; // IComparable の実装側の結果を優先
        else {

          int a_index = FindIndex( a );
          int b_index = FindIndex( b );

          return
            a_index is not -1 && b_index is not -1 ?
              a_index.CompareTo( b_index ) :
              0;
        }
      }
      else return 0;
    }
  }
}
