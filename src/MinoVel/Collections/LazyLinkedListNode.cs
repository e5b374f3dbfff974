/*
 * Node of LazyLinkedList whose Next asks the owning list to load one more source item when no
 * successor exists yet; Previous and EnumerateBack only see nodes already loaded. A node detached
 * by TruncateAfter has no List, so its Next no longer triggers loading.
 */
namespace MinoVel.Collections;

public class LazyLinkedListNode<T>(T value)
{
    #region Properties
    public T Value { get => value; set => this.value = value; }
    public LazyLinkedListNode<T>? Previous { get; internal set; }
    public LazyLinkedList<T>? List { get; internal set; }
    public LazyLinkedListNode<T>? Next
    {
        get
        {
            // Only the list's current last node has a null next, and Exhaust appends after it.
            if (next == null) List?.Exhaust();
            return next;
        }
    }
    #endregion

    #region Fields
    internal LazyLinkedListNode<T>? next;
    private T value = value;
    #endregion

    #region Functions
    public IEnumerable<LazyLinkedListNode<T>> Enumerate()
    {
        for (var node = this; node != null; node = node.Next)
            yield return node;
    }

    public IEnumerable<LazyLinkedListNode<T>> EnumerateBack()
    {
        for (var node = this; node != null; node = node.Previous)
            yield return node;
    }

    public override string? ToString() => $"{Value}";
    #endregion
}
