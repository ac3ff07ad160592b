/*
 * Declares this partial generic class's state: an untyped IList, two integer counters and an
 * object.
 */
using System.Collections;

namespace Telsalin.Data
{
  public partial class GenericDataEnumerator<T>
  {
    IList list ;
    int count ;
    int index ;
    object current ;
  }
}
