using System;
using System.Collections.Generic;

namespace ETrzbyServer.Helpers
{
    /// <summary>
    /// Represents an <see cref="IEqualityComparer{T}"/> class based upon a custom comparison function.
    /// </summary>
    /// <typeparam name="T">The type of object the comparer is able to process.</typeparam>
    internal class ComparisonBasedEqualityComparer<T> : IEqualityComparer<T>
    {
        EqualityComparison<T> _comparison;
        HashCodeFunc<T>       _hashCodeFunc;

        /// <summary>
        /// Creates a new instance of the <see cref="ComparisonBasedEqualityComparer{T}"/> class.
        /// </summary>
        /// <param name="comparison">The comparison to use.</param>
        /// <param name="hashCodeFunc">An optional function providing hash codes for objects.</param>
        public ComparisonBasedEqualityComparer(EqualityComparison<T> comparison, HashCodeFunc<T> hashCodeFunc)
        {
            if (comparison == null)
                throw new ArgumentNullException("comparison");

            _comparison = comparison;
            _hashCodeFunc = hashCodeFunc;
        }

        /// <summary>
        /// Gets a boolean value indicating whether two instances of <typeparamref name="T"/> equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns><c>true</c> if the objects equal, otherwise <c>false</c>.</returns>
        public bool Equals(T x, T y)
        {
            return _comparison(x, y);
        }

        /// <summary>
        /// Gets the hash code of an instance of <typeparamref name="T"/> using the the provided <see cref="HashCodeFunc{T}"/> or 0 if no such function was provided when creating the current instnce.
        /// </summary>
        /// <param name="obj">The object to get the hash code for.</param>
        /// <returns>The hash code of the object.</returns>
        public int GetHashCode(T obj)
        {
            if ((obj == null) || (_hashCodeFunc == null))
                return 0;

            return _hashCodeFunc(obj);
        }
    }
} // namespace ETrzbyServer.Helpers
