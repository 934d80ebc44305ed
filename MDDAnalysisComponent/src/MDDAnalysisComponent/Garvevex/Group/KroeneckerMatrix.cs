using System;
using System.Collections.Generic;
using System.Linq;


namespace MDDAnalysisComponent.Garvevex.Group
{
    /// <summary>
    /// Keeps a one-to-one relation between local states: each from state maps to at most one to
    /// state and each to state to at most one from state. Both lists are indexed by state number
    /// and hold null where no pair exists.
    /// </summary>
    public class KroeneckerMatrix
    {
        private List<KroeneckerItem> fromList = new List<KroeneckerItem>();
        private List<KroeneckerItem> toList = new List<KroeneckerItem>();

        /// <summary>
        /// Add a kroenecker contribution item to the list
        /// </summary>
        /// <param name="from">the from state</param>
        /// <param name="to">the to state</param>
        public void AddItem(int from, int to)
        {
            // Pads with nulls so index from is valid; a negative index is not guarded and throws
            // when the list is indexed.
            if (fromList.Count <= from)
            {
                //fill up with zeros
                GrowList(fromList, from);
            }


            if (toList.Count <= to)
            {
                //fill up with zeros
                GrowList(toList, to);
            }


            // Adding a pair that already exists is a no-op. A conflicting pair throws and leaves
            // both lists unchanged apart from the null padding.
            if (fromList[from] != null)
            {
                if (fromList[from].ToState != to)
                    throw new Exception("The Kronecker matrix already contains an element with the same from item but with different to item.");
            }
            else if (toList[to] != null)
            {
                // Reached only when from is still free, so a taken to state with another from
                // state would break the one-to-one rule.
                if (toList[to].FromState != from)
                    throw new Exception("The Kronecker matrix already contains an element with the same to item but with different from item.");
            }
            else
            {
                //new relation
                KroeneckerItem item = new KroeneckerItem(from, to);
                // The same item sits in both lists, so a delete through either side must clear the
                // other too.
                fromList[from] = item;
                toList[to] = item;
            }
        }


        /// <summary>
        /// Appends nulls until limit is a valid index, e.g. Count 2 and limit 4 gives Count 5.
        /// </summary>
        private void GrowList(List<KroeneckerItem> list, int limit)
        {
            while (list.Count <= limit)
            {
                list.Add(null);
            }
        }


        /// <summary>
        /// Return the to local state for a from local state
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public int GetToItem(int from)
        {
            // Returns -1 for a from state that is out of range or unmapped; callers must treat -1
            // as "no target".
            if (fromList.Count > from && fromList[from] != null)
                return fromList[from].ToState;
            return -1;
        }


        /// <summary>
        /// Return the from local state for a to local state
        /// </summary>
        /// <param name="to"></param>
        /// <returns></returns>
        public int GetFromItem(int to)
        {
            if (toList.Count > to && toList[to] != null)
                return toList[to].FromState;
            return -1;
        }


        /// <summary>
        /// Return list of to states
        /// </summary>
        /// <returns></returns>
        public List<int> GetPossibleToStates()
        {
            List<int> states = new List<int>();

            // Result is in ascending state order because the list index is the state number.
            for (int i = 0; i < toList.Count; ++i)
            {
                if (toList[i] != null)
                {
                    states.Add(i);
                }
            }

            return states;
        }


        /// <summary>
        /// Return list of from states
        /// </summary>
        /// <returns></returns>
        public List<int> GetPossibleFromStates()
        {
            List<int> states = new List<int>();

            for (int i = 0; i < fromList.Count; ++i)
            {
                if (fromList[i] != null)
                {
                    states.Add(i);
                }
            }

            return states;
        }


        /// <summary>
        /// Return true if there is a diagonal item pointing to the to state
        /// </summary>
        /// <param name="to"></param>
        /// <returns></returns>
        public bool IsItemToSpecificState(int to)
        {
            if (toList.Count <= to) return false;

            return toList[to] != null;
        }

        /// <summary>
        /// Return true if there is a diagonal item from the from state
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public bool IsItemFromSpecificState(int from)
        {
            if (fromList.Count <= from) return false;

            return (fromList[from] != null);
        }


        public void DeleteTo(int to)
        {
            // Clears both sides so the two lists stay mirror images of each other.
            if (toList.Count > to && toList[to] != null)
            {
                KroeneckerItem item = toList[to];
                toList[to] = null;
                fromList[item.FromState] = null;
            }
        }


        public void DeleteFrom(int from)
        {
            if (fromList.Count > from && fromList[from] != null)
            {
                KroeneckerItem item = fromList[from];
                fromList[from] = null;
                toList[item.ToState] = null;
            }
        }
    }
}
