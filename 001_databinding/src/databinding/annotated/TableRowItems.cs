using System;

namespace Telsalin.Data
{
  public partial class TelsalinDataObservableRow {
    protected object GetItem(int col, string name, Type type) {
      throw new NotImplementedException("issue 10: Data binding: .NET controls bound to APL arrays");
    }
  }
}
