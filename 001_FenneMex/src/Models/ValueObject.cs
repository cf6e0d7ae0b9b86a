/*
 * A base class for value objects. A derived class T provides EqualsCore and GetHashCodeCore.
 * Equals calls EqualsCore only when the object is a T, so null and other types are unequal. The ==
 * operator treats two nulls as equal.
 */
using System;

namespace FenneMex.Models {
    public abstract class ValueObject<T> where T : ValueObject<T> {
        public static bool operator ==(ValueObject<T>? a, ValueObject<T>? b) {
            return a is null && b is null || a is not null && a.Equals(b);
        }

        public static bool operator !=(ValueObject<T>? a, ValueObject<T>? b) => !(a == b);

        public override bool Equals(object? obj) => obj is T ? EqualsCore((T)obj) : false;

        public override int GetHashCode() => GetHashCodeCore();

        protected abstract bool EqualsCore(T other);
        protected abstract int GetHashCodeCore();
    }
}
