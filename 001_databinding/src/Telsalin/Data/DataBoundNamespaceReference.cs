using System;

namespace Telsalin.Data {
    public class DataBoundNamespaceReference {
        public int _id, _token;
        public DataBoundNamespaceReference(int id, int token) {
            _id = id;
            _token = token;
        }
    }

    //
    //  Describes an element changed in the referenced structure. The Name is the
    //  property or field that has been changed and the Path is the path from the
    //  base of the APL structure.
    //
    public class ElementChangedEventArgs {
        string path;
        public string Name;
        public Object[] Path;
        public int[] Indices;
        public ElementChangedEventArgs(string _name, string _path, object[] _Path, int _index) {
            Name = _name;
            path = _path;
            Path = _Path;
            // A single index becomes a one-element array, so readers of Indices handle one shape
            // for both constructors.
            Indices = new int[1] { _index };
        }
        public ElementChangedEventArgs(string _name, string _path, object[] _Path, int[] _indices) {
            Name = _name;
            path = _path;
            Path = _Path;
            // The caller's array is stored as given; later changes to it show here.
            Indices = _indices;
        }
    }
}
