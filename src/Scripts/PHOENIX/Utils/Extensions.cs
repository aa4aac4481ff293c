/*
 * Boxed<T> wraps a value in a reference-type holder. A T converts into it implicitly but comes
 * back out only through an explicit cast.
 */
using UnityEngine;
using Beldero.Utils;

namespace Beldero.Utils {
    public class Boxed<T> {
        public T Value;

        public Boxed() {}

        public Boxed(T v) {
            Value = v;
        }

        public static implicit operator Boxed<T>(T v) {
            return new Boxed<T>(v);
        }

        public static explicit operator T(Boxed<T> bv) {
            return bv.Value;
        }
    }
}
