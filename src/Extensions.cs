/*
 * Small helpers that walk a sequence once to take its first or last element, or the first or last
 * value or last key of a key/value sequence. Each returns the type's default when the sequence is
 * empty. Pair is a mutable two-field holder.
 */
using System.Collections.Generic;

public static class ContainerExtensions {
	/// <summary>
	/// Enumerates the whole sequence, so its cost grows with the length. A last element equal to
	/// default looks the same as an empty input.
	/// </summary>
	public static T Last<T>(this IEnumerable<T> container) {
		T result = default(T);
		foreach (var element in container) result = element;
		return result;
	}

	public static T First<T>(this IEnumerable<T> container) {
		T result = default(T);
		foreach (var element in container) {
			result = element;
			break;
		}
		return result;
	}

	public static T2 First<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary) {
		T2 result = default(T2);
		foreach (var kv in dictionary) {
			result = kv.Value;
			break;
		}
		return result;
	}

	public static T2 Last<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary) {
		T2 result = default(T2);
		foreach (var kv in dictionary) result = kv.Value;
		return result;
	}

	public static T1 LastKey<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary) {
		T1 result = default(T1);
		foreach (var kv in dictionary) result = kv.Key;
		return result;
	}
}

public class Pair<T, U> {
	public Pair() {}
    
	public Pair(T first, U second) {
		First = first;
		Second = second;
	}

	public T First { get; set; }
	public U Second { get; set; }
}
