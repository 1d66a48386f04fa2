/*
 * A List-backed first-in, first-out queue that still serializes as a list. Enqueue appends at the
 * end, and Dequeue and Peek read index 0. The hiding methods throw, so the order can only change
 * through the queue operations.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListQueue<T> : List<T>
{
    /// <summary>
    /// These use new, not override, so they apply only when called through a ListQueue-typed
    /// reference. A List&lt;T&gt; reference still reaches the base methods.
    /// </summary>
    public new void Add(T item)
    {
        throw new NotSupportedException();
    }

    public new void AddRange(IEnumerable<T> collection)
    {
        throw new NotSupportedException();
    }

    public new void Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    public new void InsertRange(int index, IEnumerable<T> collection)
    {
        throw new NotSupportedException();
    }

    public new void Reverse()
    {
        throw new NotSupportedException();
    }

    public new void Reverse(int index, int count)
    {
        throw new NotSupportedException();
    }

    public new void Sort()
    {
        throw new NotSupportedException();
    }

    public new void Sort(Comparison<T> comparison)
    {
        throw new NotSupportedException();
    }

    public new void Sort(IComparer<T> comparer)
    {
        throw new NotSupportedException();
    }

    public new void Sort(int index, int count, IComparer<T> comparer)
    {
        throw new NotSupportedException();
    }

    public void Enqueue(T item)
    {
        base.Add(item);
    }

    public T Dequeue()
    {
        // On an empty queue this indexer throws ArgumentOutOfRangeException. RemoveAt(0) then
        // shifts every remaining item down one place.
        var item = this[0];
        RemoveAt(0);
        return item;
    }

    public T Peek()
    {
        return this[0];
    }
}
