/*
 * Keeps values in a list sorted by ascending integer priority, placing each new entry with a
 * linear scan. Peek and Dequeue therefore return the value with the lowest priority number, and
 * enumeration runs in the same order.
 */
using System.Collections;
using System.Collections.Generic;

public class PriorityQueue<TValue> : IEnumerable<TValue>
{
  struct PriorityQueueEntry
  {
    public int priority;
      public TValue value;
    }

    private List<PriorityQueueEntry> m_items = new List<PriorityQueueEntry>();
    
    public int Count { get { return m_items.Count; } }
    
    public IEnumerator<TValue> GetEnumerator()
    {
      foreach (var item in m_items)
	yield return item.value;
    }
    
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    
    public void Enqueue(TValue val, int pri)
    {
      PriorityQueueEntry entry = new PriorityQueueEntry();
      entry.priority = pri;
      entry.value = val;
  
      Insert(entry);
    }
  	
    private void Insert(PriorityQueueEntry entry)
    {
      if (m_items.Count > 0) 
      {
			int i = 0;
			// The scan stops at the first entry whose priority is not lower, so a new value goes
			// ahead of others with equal priority: enqueue A and then B, both at 5, and B dequeues
			// first.
			while (i < m_items.Count && entry.priority > m_items[i].priority ) 
			{
				i++;
			}
			m_items.Insert(i, entry);
	    }
	    else 
	    {
	      m_items.Add(entry);
	  }
    }
    
    public void RemoveAll(System.Predicate<TValue> match)
    {
      m_items.RemoveAll(v => match(v.value));
    }
    
    /// <summary>
    /// An empty queue throws here, as List indexing does, so check Count first.
    /// </summary>
    public TValue Dequeue()
    {
      TValue val = m_items[0].value;
      m_items.RemoveAt(0);
      return val;
    }
    
    public TValue Peek()
    {
      return m_items[0].value;
    }
}
