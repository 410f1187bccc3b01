/*
 * Extension helpers for collections: a debug string builder, a null-or-empty check, and
 * order-sensitive element-by-element equality for lists and arrays that compares items with the
 * element type's default equality comparer.
 */
using System.Collections;
using System.Collections.Generic;

namespace Galnenix
{
    public static class CollectionExtension
    {
        /// <summary>
        /// Calling this on a null collection throws when Count is read, unlike IsNullOrEmpty.
        /// Example: a list holding 3 and null gives "Collection(Count: 2, 3, null)".
        /// </summary>
        public static string DebugLog (this ICollection collection)
        {
            var log = "Collection(Count: " + collection.Count;
            foreach (var obj in collection) {
                // Every non-null element has ToString called on it; a null element is shown as "null".
                log += ", " + (obj == null ? "null" : obj.ToString ());
            }
            log += ")";
            return log;
        }
        
        public static bool IsNullOrEmpty (this ICollection collection)
        {
            // The short-circuit means Count is never read when the collection is null.
            return collection == null || collection.Count == 0;
        }

        public static bool Equal<T> (this List<T> collection, List<T> thatCollection)
        {
            // The reference check runs first, so two null lists compare equal and the same
            // instance returns true without a scan.
            if (System.Object.ReferenceEquals (collection, thatCollection)) {
                return true;
            } else if (collection == null || thatCollection == null) {
                return false;
            } else {
                if (collection.Count != thatCollection.Count) {
                    return false;
                } else {
                    // Order matters: [1, 2] and [2, 1] fail at index 0. The default comparer uses
                    // the type's Equals and handles null elements without throwing.
                    var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
                    for (var i = 0; i < collection.Count; i++) { 
                        if (!comparer.Equals (collection [i], thatCollection [i])) {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        
        public static bool Equal<T> (this T[] array, T[] other)
        {
            if (System.Object.ReferenceEquals (array, other)) {
                return true;
            } else if (array == null || other == null) {
                return false;
            } else  {
                if (array.Length != other.Length) {
                    return false;
                } else {
                    // Arrays follow the same rules as the list overload: same reference or both
                    // null is true, and a length mismatch is false before any element is read.
                    var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
                    for (var i = 0; i < array.Length; i++) {
                        if (!comparer.Equals (array [i], other [i]))
                            return false;
                    }
                }
                return true;
            }
        }
    }
}
