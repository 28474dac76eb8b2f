/*
 * Recycles arrays of T grouped by exact length. The outer table is indexed by length, and each
 * slot holds a stack of spare arrays of that length. Take pops a spare when one exists; otherwise
 * it allocates a new array and lets a callback fill it. Put pushes an array back under its length
 * and grows the table when needed.
 */
using System;
using UnityEngine;

public class WMObjectArrayCache<T> where T : class
{
    public delegate void AllocateDelegate(T[] unallocateArray);
    private ArrayPool[] _cache;
    private int _capacity;

    public WMObjectArrayCache()
    {
        Initialize(32);
    }

    public WMObjectArrayCache(int capacity)
    {
        if (capacity <= 0) capacity = 32;
        Initialize(capacity);
    }

    private void Initialize(int capacity)
    {
        _cache = new ArrayPool[capacity];
        _capacity = capacity;
    }

    /// <summary>
    /// take fixed-length array from cache
    /// </summary>
    /// <param name="length">fixed-length </param>
    /// <param name="allocator">allocator delegate if no cache exists</param>
    /// <param name="alignment">alignment, length always aligned to this number, increase cache usage.</param>
    /// <returns></returns>
    public T[] Take(int length, AllocateDelegate allocator, int alignment)
    {
        if (alignment > 1)
        {
            // Rounds up to a multiple: length 10 with alignment 8 gives ceil(1.25) * 8 = 16.
            length = Mathf.CeilToInt(length / (float)alignment) * alignment;
        }
        // Lengths at or beyond the table size have no pool yet, so they go straight to allocation.
        if (_capacity > length && length >= 0)
        {
            ArrayPool pool = _cache[length];
            if (pool != null && pool.count > 0)
            {
                return pool.Take();
            }
        }
        T[] ret = new T[length];
        if (allocator != null)
        {
            try
            {
                allocator(ret);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // A throwing allocator is logged and the caller gets null instead of a partly
                // filled array.
                return null;
            }
        }
        return ret;
    }

    /// <summary>
    /// put array into cache (no alignment for length)
    /// </summary>
    /// <param name="array">Array.</param>
    public void Put(T[] array)
    {
        int len = array.Length;
        if (_capacity <= len)
        {
            // Grows the table just enough for index len: with 32 slots, putting a 40-element array
            // resizes it to 41.
            Array.Resize(ref _cache, len + 1);
            _capacity = len + 1;
        }
        ArrayPool pool = _cache[len];
        if (pool == null)
        {
            pool = new ArrayPool();
            _cache[len] = pool;
        }
        pool.Put(array);
        
    }

    public void Clear()
    {
        // Drops every pool but keeps the current table size.
        Array.Clear(_cache, 0, _cache.Length);
    }

    class ArrayPool
    {
        private T[][] _pool;
        private int _capacity;
        internal int count;
        public ArrayPool()
        {
            _pool = new T[16][];
            _capacity = 16;
            count = 0;
        }
        public void Put(T[] array)
        {
            // Doubles storage before the stack fills its last slot: with count 15 in 16 slots, the
            // next Put grows it to 32.
            if (count + 1 >= _capacity)
            {
                IncreaseCapacity();
            }
            _pool[count] = array;
            count++;
        }
        public T[] Take()
        {
            if (count == 0)
            {
                return null;
            }
            // Last in, first out.
            T[] ret = _pool[count - 1];
            count--;
            return ret;
        }

        private void IncreaseCapacity()
        {
            _capacity *= 2;
            Array.Resize(ref _pool, _capacity);
        }
    }
}
