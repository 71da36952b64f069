using System;
using System.Collections;
using System.Collections.Generic;

[Metadata]
internal static class SequenceExtensions {
    [Metadata]
    public static List<T> ToList<T>(IEnumerable<T> source){
        return new List<T>(source);
    }

    [Metadata]
    public static T[] ToArray2<T>(IEnumerable<T> source){
        // The input is copied into a list first and then copied again into the array.
        return ToList<T>(source).ToArray();
    }

    [Metadata]
    public static IEnumerable<T> OrderBy<T, TKey>(IEnumerable<T> source, ValueMapper<T, TKey> keySelector){
        // Keys are recomputed on every comparison, so the selector should be cheap and give the
        // same key each time it sees an item.
        Comparer<TKey> comparer = Comparer<TKey>.Default;
        List<T> list = ToList<T>(source);
        // List.Sort is unstable, so items with equal keys may not keep their input order.
        list.Sort((x, y) => comparer.Compare(keySelector(x), keySelector(y)));
        return list;
    }

    public static IEnumerable<T> Empty<T>(){
        yield break;
    }

    [Metadata]
    public static IEnumerable<T> Where<T>(IEnumerable<T> source, ValueMapper<T, bool> predicate){
        foreach (T item in source) {
            if (predicate(item)) {
                yield return item;
            }
        }
    }

    [Metadata]
    public static IEnumerable<TResult> Select<T, TResult>(IEnumerable<T> source, ValueMapper<T, TResult> selector){
        foreach (T item in source) {
            yield return selector(item);
        }
    }

    [Metadata]
    public static IEnumerable<T> Cast<T>(IEnumerable source){
        foreach (object item in source) {
            // Items that are not of type T, including nulls, are silently dropped rather than
            // throwing.
            if (item is T) {
                yield return (T)item;
            }
        }
    }

    [Metadata]
    public static IEnumerable<TResult> SelectMany<T, TResult>(IEnumerable<T> source, ValueMapper<T, IEnumerable<TResult>> selector){
        foreach (T item in source) {
            foreach (TResult inner in selector(item)) {
                yield return inner;
            }
        }
    }

    [Metadata]
    public static T First<T>(IEnumerable<T> source){
        foreach (T item in source) {
            return item;
        }
        throw new InvalidOperationException();
    }

    [Metadata]
    public static T FirstOrDefault<T>(IEnumerable<T> source){
        foreach (T item in source) {
            return item;
        }
        return default(T);
    }

    [Metadata]
    public static T SingleOrDefault<T>(IEnumerable<T> source){
        using (IEnumerator<T> enumerator = source.GetEnumerator()) {
            if (!enumerator.MoveNext()) {
                return default(T);
            }
            T result = enumerator.Current;
            // A second element makes this throw, while an empty source returns default(T).
            if (enumerator.MoveNext()) {
                throw new InvalidOperationException();
            }
            return result;
        }
    }

    [Metadata]
    public static T Single<T>(IEnumerable<T> source){
        using (IEnumerator<T> enumerator = source.GetEnumerator()) {
            // Unlike SingleOrDefault, an empty source throws here as well.
            if (!enumerator.MoveNext()) {
                throw new InvalidOperationException();
            }
            T result = enumerator.Current;
            if (enumerator.MoveNext()) {
                throw new InvalidOperationException();
            }
            return result;
        }
    }

    [Metadata]
    public static T FirstWhereOrDefault<T>(IEnumerable<T> source, ValueMapper<T, bool> predicate){
        return FirstOrDefault<T>(Where<T>(source, predicate));
    }

    [Metadata]
    public static IEnumerable<T> Concat<T>(IEnumerable<T> first, IEnumerable<T> second){
        foreach (T item in first) {
            yield return item;
        }
        foreach (T item in second) {
            yield return item;
        }
    }

    [Metadata]
    public static IEnumerable<T> Skip<T>(IEnumerable<T> source, int skipCount){
        int remaining = skipCount;
        foreach (T item in source) {
            // A zero or negative skipCount yields every item.
            if (remaining > 0) {
                remaining--;
                continue;
            }
            yield return item;
        }
    }

    [Metadata]
    public static IEnumerable<T> TakeWhile<T>(IEnumerable<T> source, ValueMapper<T, bool> predicate){
        // Once the predicate returns false, matching stays false and the predicate is never called
        // again; only the items from that point on are yielded, so for 1,2,5,1 with x<3 the output
        // is 5,1.
        bool matching = true;
        foreach (T item in source) {
            matching = matching && predicate(item);
            if (matching) {
                continue;
            }
            yield return item;
        }
    }

    [Metadata]
    public static IEnumerable<T> SkipWhile<T>(IEnumerable<T> source, ValueMapper<T, bool> predicate){
        // Only the leading run of items that satisfy the predicate is yielded, and the predicate
        // is not called after the first failure; for 1,2,5,1 with x<3 the output is 1,2.
        bool matching = true;
        foreach (T item in source) {
            matching = matching && predicate(item);
            if (!matching) {
                continue;
            }
            yield return item;
        }
    }

    [Metadata]
    public static IEnumerable<T> Append<T>(IEnumerable<T> source, T appendedElement){
        // The appended element is yielded only when the source produced no items; a non-empty
        // source passes through unchanged.
        bool isEmpty = true;
        foreach (T item in source) {
            isEmpty = false;
            yield return item;
        }
        if (isEmpty) {
            yield return appendedElement;
        }
    }

    [Metadata]
    public static bool Any<T>(IEnumerable<T> source){
        foreach (T item in source) {
            return true;
        }
        return false;
    }

    [Metadata]
    public static bool AnyWhere<T>(IEnumerable<T> source, ValueMapper<T, bool> predicate){
        return Any<T>(Where<T>(source, predicate));
    }

    [Metadata]
    public static bool Contains<T>(IEnumerable<T> source, T value){
        foreach (T item in source) {
            // The static object.Equals accepts null on either side.
            if (object.Equals(item, value)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first item seeds the result, so a one-item source returns that item without calling
    /// func, and an empty source throws.
    /// </summary>
    [Metadata]
    public static T Reduce<T>(IEnumerable<T> source, BinaryMapper<T, T, T> func){
        using (IEnumerator<T> enumerator = source.GetEnumerator()) {
            if (!enumerator.MoveNext()) {
                throw new InvalidOperationException();
            }
            T result = enumerator.Current;
            while (enumerator.MoveNext()) {
                result = func(result, enumerator.Current);
            }
            return result;
        }
    }

    [Metadata]
    public static TAccumulate Fold<T, TAccumulate>(IEnumerable<T> source, TAccumulate seed, BinaryMapper<TAccumulate, T, TAccumulate> func){
        TAccumulate result = seed;
        foreach (T item in source) {
            result = func(result, item);
        }
        return result;
    }
}
