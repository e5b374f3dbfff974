/*
 * A linked list filled on demand from an enumerator: nodes are created one source item at a time
 * as First, node Next or ExhaustedLast reach past what is loaded, so each item is pulled once and
 * kept. Sources can be appended, prepended or replaced mid-way; append and prepend wrap the
 * current enumerator in a Concatenation, and Exhaust unwraps a Concatenation once only its second
 * part remains, so repeated appends do not keep growing the wrapper chain. Source changes,
 * Exhaust, TruncateAfter and Dispose all run inside the syncRoot Lock scope.
 */
using System.Collections;
using System.Runtime.ExceptionServices;
using Hi.Parallels;

namespace MinoVel.Collections;

public class LazyLinkedList<T> : IEnumerable<T>, IDisposable
{
    #region Constructors
    /// <summary>
    /// With no source the list starts exhausted, so Exhaust returns false until a source is added.
    /// </summary>
    public LazyLinkedList() => isExhausted = true;
    public LazyLinkedList(IEnumerable<T> source) => this.source = source.GetEnumerator();
    #endregion

    #region Properties
    public LazyLinkedListNode<T>? First
    {
        get
        {
            // Loads at most one item, enough to give the list a first node when the source has
            // any.
            if (first == null) Exhaust();
            return first;
        }
    }
    /// <summary>
    /// Unlike First, this does not pull from the source and reports only what is loaded so far.
    /// </summary>
    public LazyLinkedListNode<T>? Last => last;
    public int Count { get; private set; } = 0;
    public bool IsExhausted => isExhausted;
    public LazyLinkedListNode<T>? ExhaustedLast
    {
        get
        {
            while (Exhaust()) ;
            return last;
        }
    }
    #endregion

    #region Fields
    private readonly object   syncRoot = new();
    private          bool     isExhausted;
    private          IEnumerator<T>? source;
    private          LazyLinkedListNode<T>? first;
    private          LazyLinkedListNode<T>? last;
    #endregion

    #region Functions Public
    public void AppendSource(IEnumerable<T> src)
    {
        using var _ = syncRoot.Lock();
        var oldSource = source;
        // Items already loaded stay; the old enumerator resumes where it stopped, followed by src.
        // With [1,2] partly read and src [3], later nodes are the rest of the old source, then 3.
        source       = new Concatenation(oldSource, src);
        isExhausted  = false;
    }

    public void ReplaceSource(IEnumerable<T> src)
    {
        using var _     = syncRoot.Lock();
        var       old = source;
        // Nodes already loaded are kept; only the unread remainder of the old source is dropped
        // and disposed.
        source      = src.GetEnumerator();
        isExhausted = false;
        old?.Dispose();
    }

    public void PrependSource(IEnumerable<T> src)
    {
        using var _ = syncRoot.Lock();
        var oldSource = source;
        // The new items come before whatever the old enumerator has not yet produced.
        source      = new Concatenation(src, oldSource);
        isExhausted = false;
    }
    #endregion

    #region Functions
    public LazyLinkedListNode<T> AddLast(T value)
    {
        var node = new LazyLinkedListNode<T>(value){List = this};
        if (last == null) first = last = node;
        else
        {
            last.next       = node;
            node.Previous   = last;
            last            = node;
        }
        Count++;
        return node;
    }

    /// <summary>
    /// Returns true only when one node was added, letting callers loop until false to drain the
    /// source.
    /// </summary>
    internal bool Exhaust()
    {
        using var _ = syncRoot.Lock();
        if (isExhausted || source is null) return false;
        if (source.MoveNext())
        {
            AddLast(source.Current);
            // Once the first part is finished and the second enumerator is live, the wrapper is
            // dropped; TakeSecondEnumerator marks it disposed so it will not dispose the
            // enumerator it hands back.
            while (source is Concatenation {IsSecondPending: true} concatenation)
                source = concatenation.TakeSecondEnumerator();
            return true;
        }
        isExhausted = true;
        return false;
    }

    public IEnumerator<T> GetEnumerator()
    {
        // Walks via Next, which loads more items as the end of the loaded part is reached; a
        // second enumeration reuses existing nodes.
        for (var node = First; node != null; node = node.Next)
            yield return node.Value;
    }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void TruncateAfter(LazyLinkedListNode<T> node)
    {
        ArgumentNullException.ThrowIfNull(node);
        using var _ = syncRoot.Lock();
        if (!ReferenceEquals(node.List, this))
            throw new ArgumentException("The node does not belong to this list.", nameof(node));
        var removed = 0;
        // Uses the raw next field so that counting the removed nodes never triggers loading. With
        // five nodes, truncating after the second removes three and leaves Count 2.
        for (var current = node.next; current != null; current = current.next)
        {
            // Clearing List stops detached nodes from loading more through Next.
            current.List = null;
            removed++;
        }
        node.next = null;
        // The source is left in place, so a later Exhaust appends new items after node.
        last      = node;
        Count    -= removed;
    }

    public void Dispose()
    {
        using var _ = syncRoot.Lock();
        var srcToDispose = source;
        // Marking exhausted makes further Exhaust calls return false; loaded nodes remain
        // readable.
        source      = null;
        isExhausted = true;
        srcToDispose?.Dispose();
    }
    #endregion

    #region Inner
    /// <summary>
    /// Enumerator yielding everything from a first part and then a second; either part may be given
    /// as an enumerator already in use or as an enumerable that is only enumerated when reached,
    /// and either may be null.
    /// </summary>
    private sealed class Concatenation : IEnumerator<T>
    {
        #region Constructors
        public Concatenation(IEnumerator<T>? firstEnumerator, IEnumerable<T> secondSource)
        {
            this.firstEnumerator = firstEnumerator;
            secondSourceValue    = secondSource;
        }

        public Concatenation(IEnumerable<T> firstSource, IEnumerator<T>? secondEnumerator)
        {
            firstSourceValue      = firstSource;
            this.secondEnumerator = secondEnumerator;
        }
        #endregion

        #region Properties
        public T Current => current!;
        object? IEnumerator.Current => current;
        #endregion

        #region Fields
        private IEnumerator<T>? firstEnumerator;
        private IEnumerable<T>? firstSourceValue;
        private IEnumerator<T>? secondEnumerator;
        private IEnumerable<T>? secondSourceValue;
        private bool           firstDisposed;
        private bool           disposed;
        private T?             current = default;
        #endregion

        #region Functions
        public bool MoveNext()
        {
            if (disposed) return false;
            if (!firstDisposed)
            {
                // A first part given as an enumerable is enumerated only when first needed.
                if (firstEnumerator == null && firstSourceValue != null)
                {
                    var src = firstSourceValue;
                    firstSourceValue = null;
                    firstEnumerator  = src.GetEnumerator();
                }
                var enumerator = firstEnumerator;
                if (enumerator != null && enumerator.MoveNext())
                {
                    current = enumerator.Current;
                    return true;
                }

                // Rechecked after the inner MoveNext, so a concatenation disposed meanwhile leaves
                // its fields alone.
                if (disposed) return false;
                firstEnumerator = null;
                firstDisposed   = true;
                enumerator?.Dispose();
            }

            if (secondEnumerator == null && secondSourceValue != null)
            {
                var src = secondSourceValue;
                secondSourceValue = null;
                secondEnumerator  = src.GetEnumerator();
            }
            var secondEnum = secondEnumerator;
            if (secondEnum != null && secondEnum.MoveNext())
            {
                current = secondEnum.Current;
                return true;
            }

            if (disposed) return false;
            secondEnumerator = null;
            current          = default;
            secondEnum?.Dispose();
            return false;
        }

        public void Reset() => throw new NotSupportedException();

        /// <summary>
        /// True only after the first part ended and the second is a live enumerator, the point at
        /// which Exhaust can replace this wrapper with that enumerator.
        /// </summary>
        internal bool IsSecondPending =>
            !disposed && firstDisposed && firstEnumerator == null && secondEnumerator != null;

        internal IEnumerator<T> TakeSecondEnumerator()
        {
            var secondEnum = secondEnumerator!;
            secondEnumerator = null;
            disposed         = true;
            return secondEnum;
        }

        /// <summary>
        /// Uses an explicit stack instead of recursion, so deeply nested concatenations from many
        /// appends are torn down iteratively. Each inner enumerator is disposed even if an earlier
        /// one throws; the first exception is rethrown with its original stack trace and later ones
        /// are dropped.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            var stack = new Stack<IEnumerator<T>>();
            Push(this, stack);

            Exception? firstException = null;
            while (stack.Count > 0)
            {
                var enumerator = stack.Pop();
                // Concatenations already marked disposed, such as ones given up by
                // TakeSecondEnumerator, are skipped.
                if (enumerator is Concatenation { disposed: false } nested)
                    Push(nested, stack);
                else if (enumerator is not Concatenation)
                {
                    try
                    {
                        enumerator.Dispose();
                    }
                    catch (Exception ex)
                    {
                        firstException ??= ex;
                    }
                }
            }

            if (firstException != null)
                ExceptionDispatchInfo.Throw(firstException);
        }

        static void Push(Concatenation concatenation, Stack<IEnumerator<T>> stack)
        {
            concatenation.disposed     = true;
            if (concatenation.secondEnumerator != null)
                stack.Push(concatenation.secondEnumerator);
            if (concatenation.firstEnumerator != null)
                stack.Push(concatenation.firstEnumerator);

            concatenation.firstEnumerator     = null;
            concatenation.secondEnumerator    = null;
            concatenation.firstSourceValue    = null;
            concatenation.secondSourceValue   = null;
            concatenation.firstDisposed       = true;
            concatenation.current             = default!;
        }
        #endregion
    }
    #endregion
}
