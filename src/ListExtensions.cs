/*
 * Extension helpers that join set or list elements into text, shuffle a list in place, pick a
 * random entry, and find a minimum using a caller's comparison. The random helpers accept either a
 * RandomSequence or a System.Random and use the same logic for both.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public static class HashSetExtensions {
	public static string ElementsToString<T>(this HashSet<T> set, string separator = ", ") {
		var s = string.Empty;
		int i = 0;
		foreach (var element in set) {
			s += element + (i < set.Count - 1? separator : string.Empty);
			i++;
		}
		return s;
	}
}

public static class ListExtensions {
	public static string ElementsToString<T>(this List<T> list, string separator = ", ") {
		var s = string.Empty;
		for (int i = 0; i < list.Count; i++) s += list[i] + (i < list.Count - 1? separator : string.Empty);
		return s;
	}

	/// <summary>
	/// Shuffles from the back: each position n swaps with an index drawn by Next(n + 1), so lists
	/// with zero or one element are left unchanged.
	/// </summary>
	public static void Shuffle<T>(this List<T> list, RandomSequence random)
    {
		int n = list.Count;  
		while (n > 1) {  
			n--;  
            int k = random.Next(n + 1);  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}

    }

	public static void Shuffle<T>(this List<T> list, System.Random random)
    {
		int n = list.Count;  
		while (n > 1) {  
			n--;  
            int k = random.Next(n + 1);  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}

    }

    public static T RandomEntry<T>(this List<T> list, RandomSequence random)
    {
		return (list.Count > 0) ? list[random.Next(list.Count)] : default(T);
    }

    public static T RandomEntry<T>(this List<T> list, System.Random random)
    {
		return (list.Count > 0) ? list[random.Next(list.Count)] : default(T);
    }

	/// <summary>
	/// Among ties it keeps the earliest element, since only a strictly negative compare result
	/// replaces the current pick.
	/// </summary>
	public static T Minimum<T>(this List<T> list, Comparison<T> compare)
	{
		if (list.Count == 0) return default(T);
		var result = list[0];
		foreach (var element in list) {
			if (compare(element, result) < 0) result = element;
		}
		return result;
	} 
}
