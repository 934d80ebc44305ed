using System;
using System.Collections.Generic;
using System.Linq;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// Represents a generic multiset. A multiset is generalization of a set, where a element can be added to the set
    /// multiple times.
    /// </summary>

    [Serializable]
    public class MultiSet<T> : IEnumerable<KeyValuePair<T, int>>
    {
        /// <summary>
        /// When true, every mutating member throws NotSupportedException; reading and enumerating
        /// still work.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Represents the base object for the multiset.
        /// </summary>

        private Dictionary<T, int> set = new Dictionary<T, int>();

        /// <summary>
        /// Add one instance of a element to the multiset.
        /// </summary>
        /// <param name="element">The element to put in.</param>
        /// <returns>The number of elements in multiset after the addition.</returns>
        public int AddElement(T element)
        {
            CheckReadOnly();
            return AddMultipleElement(element, 1);
        }

        /// <summary>
        /// Check if the multiset is readonly. If so raise an exception.
        /// </summary>
        private void CheckReadOnly()
        {
            if (ReadOnly) throw new NotSupportedException("Modifications on a read only multiset is not supported.");
        }

        /// <summary>
        /// Add multiple instances of a element to the multiset.
        /// </summary>
        /// <param name="element">The element to add.</param>
        /// <param name="multiplicity">The number of instances to add.</param>
        /// <returns>The number of elements in multiset.</returns>
        public int AddMultipleElement(T element, int multiplicity)
        {
            CheckReadOnly();
            // For an existing key the multiplicity is added even when negative, so a negative
            // value removes instances; e.g. a count of 3 plus -3 gives 0 and the key is dropped.
            if (set.ContainsKey(element)) // if we already have it in the dictionary add the multiplicity to the number of elements
            {
                set[element] += multiplicity;
                int multi = set[element];
                if (multi == 0) set.Remove(element); // if the number of elements is zero, remove it.
                return multi;
            }
            else if (multiplicity > 0) set.Add(element, multiplicity);
            else if (multiplicity < 0) throw new ArgumentOutOfRangeException();
            // For a new element the given multiplicity is returned unchanged; zero adds nothing
            // and returns 0, a negative one throws.
            return multiplicity;
        }

        /// <summary>
        /// Remove a single element from the multiset.
        /// </summary>
        /// <param name="element">The element to remove.</param>
        /// <returns>The number of elements in the multiset after removal.</returns>
        /// If the element doesn't exist in the multiset return -1.
        public int RemoveElement(T element)
        {
            CheckReadOnly();
            int multi; // the number of elements of the removed element
            bool exist = set.TryGetValue(element, out multi);
            // An absent element is signalled by -1 rather than an exception, so callers must check
            // the sign.
            if (!exist) return -1;
            // A count of one deletes the key instead of storing zero.
            if (multi == 1)
            {
                set.Remove(element);
                return 0;
            }
            if (multi > 1)
            {
                // Decrements in place and returns the new count, e.g. 4 becomes 3.
                return set[element] -= 1;
            }
            else
                throw new ArgumentException();
        }

        /// <summary>
        /// Check if an element exist in the multiset.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>True if it does otherwise false.</returns>
        public bool HasElement(T element)
        {
            int multi; // # of elements of the element
            bool exist = set.TryGetValue(element, out multi);
            if (exist && multi > 0) return true;
            else return false;
        }

        /// <summary>
        /// Number of element for the element.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>Number of elements for the element.</returns>
        public int this[T element]
        {
            get
            {
                int multi; // # of elements of the element
                bool exist = set.TryGetValue(element, out multi);
                if (exist && multi > 0) return multi;
                else return 0;
            }
        }

        /// <summary>
        /// The number of elements in the multiset taking multiset into account.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int ElementCount
        {
            get
            {
                // Sums every stored count; for {a:2, b:3} this gives 5. The sum is recomputed over
                // all keys on each read.
                return set.Sum(x => x.Value);
            }
        }

        /// <summary>
        /// Gets the number of different elements in the multiset.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int UniqueElementCount { get { return set.Count; } }

        /// <summary>
        /// Return the number associated with the element in the Multiset 
        /// </summary>
        /// <param name="element">element for which to return the count</param>
        /// <returns>count of element or 0 if element is not in Multiset</returns>
        public int GetCountOf(T element)
        {
            int count;

            // Unlike the indexer, this returns the stored value as it is, without turning
            // non-positive counts into zero.
            if (!set.TryGetValue(element, out count)) return 0;
            return count;
        }

        /// <summary>
        /// Clear all elements from the multiset.
        /// </summary>
        public void Clear()
        {
            CheckReadOnly();
            set.Clear();
        }

        /// <summary>
        /// Makes a deep copy of the multiset.
        /// </summary>
        /// <returns>A deep copy.</returns>
        public MultiSet<T> MakeCopy()
        {
            // The copy starts writable so that AddMultipleElement passes CheckReadOnly; ReadOnly
            // is copied only after filling. The elements themselves are shared, not cloned.
            MultiSet<T> ret = new MultiSet<T>();
            foreach (var pair in this)
            {
                ret.AddMultipleElement(pair.Key, pair.Value);
            }
            ret.ReadOnly = this.ReadOnly;
            return ret;
        }

        /// <summary>
        /// Intersect the multiset with another multiset.
        /// </summary>
        /// <param name="intersectWith">The multiset to intersect with.</param>
        public void Intersect(MultiSet<T> intersectWith)
        {
            CheckReadOnly();
            // Intersecting with an equal multiset would leave every count unchanged, so the loop
            // is skipped.
            if (intersectWith.Equals(this)) return;
            // ToList takes a snapshot because the loop removes and reassigns keys, which would
            // invalidate a live dictionary enumerator. The smaller count is kept for each key,
            // e.g. {a:3, b:1} with {a:2} gives {a:2}.
            foreach (var pair in set.ToList())
            {
                int multi = intersectWith[pair.Key];
                if (multi == 0) set.Remove(pair.Key);
                else set[pair.Key] = Math.Min(pair.Value, multi);
            }
        }

        /// <summary>
        /// Gets the elements in the multiset without the multiplicity.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<T> ElementsWithoutMultiplicity
        {
            get
            {
                return set.Keys.ToList();
            }
        }

        /// <summary>
        /// Enumerates the backing dictionary directly, so changing the multiset during enumeration
        /// throws.
        /// </summary>
        public IEnumerator<KeyValuePair<T, int>> GetEnumerator()
        {
            return set.GetEnumerator();
        }

        #region Extra

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return set.GetEnumerator();
        }

        /// <summary>
        /// Adds to the target's existing counts instead of replacing them; the target must be
        /// writable.
        /// </summary>
        public void CopyTo(MultiSet<T> target)
        {
            foreach (var pair in this)
            {
                target.AddMultipleElement(pair.Key, pair.Value);
            }
        }

        public override bool Equals(object obj)
        {
            var ms = obj as MultiSet<T>; // if it can't cast it will be null and not an exception.
            if (ms == null) return false;
            // Totals are compared first as a cheap check. After that, every key here must exist in
            // the other multiset with the same count. With equal totals and positive counts, this
            // also rules out extra keys in the other multiset.
            if (ms.ElementCount != this.ElementCount) return false;
            foreach (var pair in set)
            {
                if (ms.set.ContainsKey(pair.Key))
                {
                    if (ms.set[pair.Key].Equals(pair.Value)) continue;
                }
                return false;
            }
            return true; // if it passed the loop then the Multiset are the same.
        }

        /// <summary>
        /// Only keys feed the hash, not counts, so multisets that differ only in multiplicity get
        /// the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int ret = 1;
            foreach (var pair in set)
            {
                ret += pair.Key.GetHashCode();
                ret += 31;
            }
            return ret;
        }
        #endregion
    }
}
