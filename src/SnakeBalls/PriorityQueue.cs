/*
 * Min-priority queue over an unsorted list: Enqueue appends in constant time, and Dequeue scans
 * every entry for the smallest priority value, so each dequeue costs linear time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SnakeBalls
{
    public class PriorityQueue<T>
    {
        List<KeyValuePair<T, float>> elements = 
                        new List<KeyValuePair<T, float>>();
        
        public int Count
        {
            get { return elements.Count; }
        }
        
        public void Enqueue(T item, float priority)
        {
            elements.Add(new KeyValuePair<T, float>(item, priority));
        }
        
        public T Dequeue()
        {
            int bestIndex = 0;
            
            // Strict less-than keeps the earliest of equal priorities, e.g. priorities 3, 1, 1
            // return the item at index 1. On an empty queue elements[0] throws
            // ArgumentOutOfRangeException, so callers check Count first.
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].Value < elements[bestIndex].Value)
                {
                    bestIndex = i;
                }
            }
            
            T result = elements[bestIndex].Key;
            elements.RemoveAt(bestIndex);
            return result;
        }
    }
}
