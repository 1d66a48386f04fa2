/*
 * A List-backed last-in, first-out stack that still serializes as a list. Push appends at the end,
 * and Pop and Peek work on the last index. The hiding methods throw, so the order can only change
 * through the stack operations.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListStack<T> : List<T>
{
    /// <summary>
    /// These hide the List members rather than override them. They only take effect when the call
    /// goes through a ListStack-typed reference.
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

    public void Push(T item)
    {
        base.Add(item);
    }

    public T Pop()
    {
        // Count - 1 is the top of the stack. On an empty stack it is -1, and the indexer throws
        // ArgumentOutOfRangeException.
        var index = Count - 1;
        var item = this[index];
        RemoveAt(index);
        return item;
    }

    public T Peek()
    {
        var index = Count - 1;
        return this[index];
    }
}
