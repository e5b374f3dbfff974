/*
 * Extension methods walking System LinkedList nodes forward or backward, starting with and
 * including the given node, until the end is reached.
 */
namespace MinoVel.Collections;

public static class LinkedListUtil
{
    #region Functions
    public static IEnumerable<LinkedListNode<T>> Enumerate<T>(this LinkedListNode<T> beginNode)
    {
        for (var node = beginNode; node != null; node = node.Next)
            yield return node;
    }

    public static IEnumerable<LinkedListNode<T>> EnumerateBack<T>(this LinkedListNode<T> beginNode)
    {
        for (var node = beginNode; node != null; node = node.Previous)
            yield return node;
    }
    #endregion
}
