using System.Collections.Generic;

namespace Dranolio.Plugins.PanNavigation.Models
{
    /// <summary>
    /// One waiting line used both ways: Enqueue adds at the back, Push at the front, and Pop and
    /// PeekStack take the front. PeekStack on an empty line gives default(T).
    /// </summary>
    public class StackQueue<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;

        public void Enqueue(T item)
        {
            _items.Add(item);
        }

        public void Push(T item)
        {
            _items.Insert(0, item);
        }

        public T Pop()
        {
            var item = _items[0];
            _items.RemoveAt(0);
            return item;
        }

        public T PeekStack()
        {
            return _items.Count == 0 ? default(T) : _items[0];
        }

        /// <summary>
        /// Compares with Equals, so for PopupParams any entry of the same content type matches.
        /// </summary>
        public bool CheckIfExists(T item)
        {
            return _items.Contains(item);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
