using System;

namespace Telsalin.Data
{
  public partial class TelsalinDataObservableRow {
    // the picking vector of the cell at this row and column: the collection's path, then row, col
    unsafe int Pick(int col, int* pick) {
      // The collection writes its path and returns its length; row and column follow. A root
      // namespace gives n = 0 and a vector [row, col] of length 2.
      int n = _collection.GetPickVector(pick);
      pick[n] = _row;
      pick[n + 1] = col;
      return n + 2;
    }

    protected unsafe object GetItem(int col, string name, Type type) {
      if (_prop_dirty[col]) {
        // 64 ints on the stack; the collection's path plus two must fit.
        int* pick = stackalloc int[64];
        _prop_value[col] = _collection.GetHandler().HandlerGetCell(pick, Pick(col, pick), type);
        _prop_dirty[col] = false;
      }
      return _prop_value[col];
    }

    protected unsafe void SetItem(int col, string name, object value) {
      int* pick = stackalloc int[64];
      _collection.GetHandler().HandlerSetCell(pick, Pick(col, pick), value);
      // The written value is cached as clean, so the next read does not fetch it.
      _prop_value[col] = value;
      _prop_dirty[col] = false;
    }
  }
}
