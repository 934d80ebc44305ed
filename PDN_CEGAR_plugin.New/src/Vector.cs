/*
 * Keeps a fixed-length int array with equality and hashing by value, so markings or firing counts
 * can be keys of hash sets and dictionaries. The int and list constructors build a zero-filled or
 * copied array, and the copy constructor clones the other vector's array, so no two vectors share
 * storage. ToString prints every entry, or in compact form only the non-zero ones with their
 * index.
 */
using System.Collections.Generic;
using System.Text;

namespace PDN_CEGAR_plugin
{
    /// <summary>
    /// Integer vector for markings, firing count (Parikh) vectors and firing sequences. Equality is
    /// by value, so vectors can be kept in hash sets.
    /// </summary>
    public class Vector
    {
        /// <summary>
        /// The length is fixed when the vector is built; the indexer can change entries but never
        /// the size.
        /// </summary>
        private int[] values;

        public Vector(int n)
        {
            values = new int[n];
        }

        public Vector(Vector other)
        {
            values = (int[])other.values.Clone();
        }

        public Vector(List<int> list)
        {
            values = list.ToArray();
        }

        public int this[int i]
        {
            get { return values[i]; }
            set { values[i] = value; }
        }

        public int Length
        {
            get { return values.Length; }
        }

        public override bool Equals(object obj)
        {
            Vector other = obj as Vector;
            // Vectors of different lengths are never equal, even when the shorter one matches the
            // start of the longer one.
            if (other == null || other.values.Length != values.Length)
                return false;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != other.values[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // The hash depends on every entry. For (1,2): 17*31+1 = 528, then 528*31+2 = 16370.
            // Changing an entry through the indexer while the vector sits in a hash set leaves it
            // under its old hash.
            foreach (int v in values)
                hash = hash * 31 + v;
            return hash;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Compact form lists only the non-zero entries as index:value, e.g. (1:2, 3:1).
        /// </summary>
        public string ToString(bool compact)
        {
            StringBuilder str = new StringBuilder("(");
            bool first = true;
            for (int i = 0; i < values.Length; i++)
            {
                // For (0,2,0,1) the compact form is "(1:2, 3:1)" and the full form is "(0, 2, 0,
                // 1)". An all-zero vector gives "()" in compact form.
                if (compact && values[i] == 0)
                    continue;
                if (!first)
                    str.Append(", ");
                first = false;
                if (compact)
                    str.Append(i + ":");
                str.Append(values[i]);
            }
            str.Append(")");
            return str.ToString();
        }
    }
}
