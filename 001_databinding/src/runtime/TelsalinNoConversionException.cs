using System;
using System.Collections.Generic;

namespace Telsalin {
    public class ByRefException : Exception {
        public ByRefException() : base("Attempt to change type or shape of value") {
        }

        public ByRefException(string msg) : base(msg) {
        }
    }

    internal class RefComparer : System.Collections.IComparer {
        System.Reflection.MethodInfo LessThan;
        System.Reflection.MethodInfo GreaterThan;
        object[] Refs;
        object[] Pair;

        public RefComparer(object[] refs, System.Reflection.MethodInfo lt, System.Reflection.MethodInfo gt) {
            Refs = refs;
            LessThan = lt;
            GreaterThan = gt;
            Pair = new object[2];
        }

        public virtual int Compare(object x, object y) {
            Pair[0] = Refs[System.Convert.ToInt32(x)];
            Pair[1] = Refs[System.Convert.ToInt32(y)];
            if (0 != System.Convert.ToInt32(LessThan.Invoke(null, Pair))) {
                return -1;
            }
            return 
                0 != System.Convert.ToInt32(GreaterThan.Invoke(null, Pair)) ? 1 : 0;
        }
    }
}

internal class TelsalinNoConversionException : Exception {
    public TelsalinNoConversionException(string msg) : base(msg) {
    }
}
