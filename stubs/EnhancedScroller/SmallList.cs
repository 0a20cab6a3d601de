// Stand-in for EnhancedScroller (echo17, EnhancedUI): SmallList<T>, the small list class shipped with the scroller.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;

        public T this[int i]
        {
            get => _items[i];
            set => _items[i] = value;
        }

        public void Add(T item) => _items.Add(item);

        public void Clear() => _items.Clear();

        public void RemoveAt(int i) => _items.RemoveAt(i);
    }
}
