// Stand-in for CocosSharp 1.6: CCRawList<T>, a growable list that exposes its backing array (Elements) and a struct enumerator.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCRawList<T> : IList<T>
    {
        private const int DefaultCapacity = 4;

        private int count;

        public CCRawList(bool useArrayPool = false)
            : this(DefaultCapacity, useArrayPool)
        {
        }

        public CCRawList(int initialCapacity, bool useArrayPool = false)
        {
            Elements = new T[Math.Max(initialCapacity, 1)];
        }

        public CCRawList(IList<T> elements, bool useArrayPool = false)
            : this(elements == null ? DefaultCapacity : elements.Count, useArrayPool)
        {
            if (elements != null)
            {
                elements.CopyTo(Elements, 0);
                count = elements.Count;
            }
        }

        public T[] Elements { get; private set; }

        public int Count
        {
            get { return count; }
            set
            {
                EnsureCapacity(value);
                if (value < count)
                {
                    Array.Clear(Elements, value, count - value);
                }

                count = value;
            }
        }

        public T this[int index]
        {
            get
            {
                if ((uint)index >= (uint)count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return Elements[index];
            }
            set
            {
                if ((uint)index >= (uint)count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                Elements[index] = value;
            }
        }

        public void Add(T item)
        {
            EnsureCapacity(count + 1);
            Elements[count++] = item;
        }

        public void AddRange(CCRawList<T> items)
        {
            if (items == null)
            {
                return;
            }

            EnsureCapacity(count + items.count);
            Array.Copy(items.Elements, 0, Elements, count, items.count);
            count += items.count;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void Insert(int index, T item)
        {
            if ((uint)index > (uint)count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            EnsureCapacity(count + 1);
            if (index < count)
            {
                Array.Copy(Elements, index, Elements, index + 1, count - index);
            }

            Elements[index] = item;
            count++;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        // Removes by moving the last element into the hole (order not kept).
        public bool FastRemove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            count--;
            Elements[index] = Elements[count];
            Elements[count] = default(T);
            return true;
        }

        public void Reverse()
        {
            Array.Reverse(Elements, 0, count);
        }

        public T[] ToArray()
        {
            T[] result = new T[count];
            Array.Copy(Elements, result, count);
            return result;
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        internal int IndexOf(T item)
        {
            return Array.IndexOf(Elements, item, 0, count);
        }

        // Index of an element, or -1 (BriroVia's Hanger_rail drag looks up a view among its siblings).
        public int FastIndexOf(T item)
        {
            return IndexOf(item);
        }

        internal void RemoveAt(int index)
        {
            if ((uint)index >= (uint)count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            count--;
            if (index < count)
            {
                Array.Copy(Elements, index + 1, Elements, index, count - index);
            }

            Elements[count] = default(T);
        }

        internal void Clear()
        {
            Array.Clear(Elements, 0, count);
            count = 0;
        }

        private void EnsureCapacity(int required)
        {
            if (required <= Elements.Length)
            {
                return;
            }

            int capacity = Math.Max(required, Elements.Length * 2);
            T[] grown = new T[capacity];
            Array.Copy(Elements, grown, count);
            Elements = grown;
        }

        int IList<T>.IndexOf(T item)
        {
            return IndexOf(item);
        }

        void IList<T>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void ICollection<T>.Clear()
        {
            Clear();
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            Array.Copy(Elements, 0, array, arrayIndex, count);
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public struct Enumerator : IEnumerator<T>
        {
            private readonly CCRawList<T> list;
            private int index;

            internal Enumerator(CCRawList<T> list)
            {
                this.list = list;
                index = -1;
            }

            public T Current
            {
                get { return list.Elements[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++index < list.count;
            }

            public void Dispose()
            {
            }

            void IEnumerator.Reset()
            {
                index = -1;
            }
        }
    }
}
