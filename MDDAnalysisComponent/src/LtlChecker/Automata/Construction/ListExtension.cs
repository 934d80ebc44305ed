/*
 * Compares two Node lists item by item with Equals; they match only if the lengths are equal and
 * every position matches in order.
 */
using System.Collections.Generic;
using System.Linq;
using LtlChecker.Expressions;

namespace LtlChecker.Automata.Construction
{
    public static class ListExtension
    {
        public static bool ContentEquals(this List<Node> list, List<Node> other)
        {
            if (list.Count != other.Count)
                return false;
            for (int index = 0; index < list.Count; ++index)
            {
                // Order matters, so [a, b] and [b, a] do not match.
                if (!list[index].Equals((object) other[index]))
                    return false;
            }
            return true;
        }
    }
}
