/*
 * Reinterprets a value of type TBuffer as a span of, or a reference to, TElement items in place,
 * through Unsafe.As and MemoryMarshal, with no bounds checks. Callers must keep length or index
 * times the size of TElement within TBuffer. The read-only variants drop readonly only to form the
 * reference, and they return read-only views.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hi.Internal;

internal sealed class ValueTypeAdapter
{
    internal static ReadOnlySpan<TElement> AsReadOnlySpan<TBuffer, TElement>(scoped in TBuffer buffer, int length) =>
        MemoryMarshal.CreateReadOnlySpan(ref Unsafe.As<TBuffer, TElement>(ref Unsafe.AsRef(in buffer)), length);

    internal static Span<TElement> AsSpan<TBuffer, TElement>(ref TBuffer buffer, int length) =>
        MemoryMarshal.CreateSpan(ref Unsafe.As<TBuffer, TElement>(ref buffer), length);

    internal static ref TElement ElementAt<TBuffer, TElement>(ref TBuffer buffer, int index) =>
        ref Unsafe.Add(ref Unsafe.As<TBuffer, TElement>(ref buffer), index);

    internal static ref readonly TElement ElementAtReadOnly<TBuffer, TElement>(in TBuffer buffer, int index) =>
        ref Unsafe.Add(
            ref Unsafe.As<TBuffer, TElement>(ref Unsafe.AsRef(in buffer)),
            index);

    internal static ref TElement AsRef<TBuffer, TElement>(ref TBuffer buffer) =>
        ref Unsafe.As<TBuffer, TElement>(ref buffer);

    internal static ref readonly TElement AsReadOnlyRef<TBuffer, TElement>(in TBuffer buffer) =>
        ref Unsafe.As<TBuffer, TElement>(ref Unsafe.AsRef(in buffer));
}
