/// <summary>
/// A mutable two-field struct. Calling a setter on a copy, such as an element read from a list by
/// index, changes only that copy.
/// </summary>
public struct Pair<T1, T2>
{
    public T1 Item1;
    public T2 Item2;

    public Pair(T1 pItem1, T2 pItem2)
    {
        Item1 = pItem1;
        Item2 = pItem2;
    }

    public void SetItem1(T1 pItem1)
    {
        Item1 = pItem1;
    }
    
    public void SetItem2(T2 pItem2)
    {
        Item2 = pItem2;
    }
}
