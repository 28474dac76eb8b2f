/*
 * Keeps a last-in, first-out stack of reusable objects in an array that doubles when full; Take
 * returns null when the stack is empty.
 */
using System;

public class WMObjectCache<T> where T : class
{
    public delegate T ConstructDelegate();
    private T[] _cache;
    private int _count;
    private int _capacity;

    public int count
    {
        get
        {
            return _count;
        }
    }

    public int capacity
    {
        get
        {
            return _capacity;
        }
    }

    public WMObjectCache()
    {
        Initialize(16);
    }

    public WMObjectCache(int capacity)
    {
        if (capacity <= 0) capacity = 16;
        Initialize(capacity);
    }

    private void Initialize(int capacity)
    {
        _cache = new T[capacity];
        _count = 0;
        _capacity = capacity;
    }

    public void Clear()
    {
        // Nulls every slot and resets the count but keeps the capacity.
        Array.Clear(_cache, 0, _cache.Length);
        _count = 0;
    }

    private void IncreaseCapacity()
    {
        _capacity *= 2;
        Array.Resize(ref _cache, _capacity);
    }

    public T Take()
    {
        if (_count <= 0) return null;

        var v = _cache[_count - 1];
        // Clearing the slot stops the cache from holding a reference to an object it has handed
        // out.
        _cache[_count - 1] = null;
        _count--;
        return v;
    }

    public void Put(T obj)
    {
        // The 17th Put into 16 slots doubles the capacity to 32.
        if (_count + 1 > _capacity)
        {
            IncreaseCapacity();
        }
        _cache[_count] = obj;
        _count++;
    }
}
