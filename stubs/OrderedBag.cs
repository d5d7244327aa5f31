// Stand-in for OrderedBag<T> of the third-party Wintellect PowerCollections library:
// only the members PathFinder uses, on a sorted list.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class OrderedBag<T> where T : IComparable<T>
    {
        private List<T> m_items = new List<T>();

        public int Count { get { return m_items.Count; } }

        // inserts after the equal items (DuplicatePolicy.InsertLast)
        public void Add(T item)
        {
            m_items.Insert(Find(item, true), item);
        }

        public T RemoveFirst()
        {
            T item = m_items[0];
            m_items.RemoveAt(0);
            return item;
        }

        // removes one item that compares equal
        public bool Remove(T item)
        {
            int i = Find(item, false);
            if (i == m_items.Count || m_items[i].CompareTo(item) != 0)
            {
                return false;
            }
            m_items.RemoveAt(i);
            return true;
        }

        // the first index whose item is greater than (after) or not less than (!after) item
        private int Find(T item, bool after)
        {
            int lo = 0;
            int hi = m_items.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                int c = m_items[mid].CompareTo(item);
                if (c < 0 || (after && c == 0))
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            return lo;
        }
    }
}
