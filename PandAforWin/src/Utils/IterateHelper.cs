/*
 * Python-style iteration helpers: dictionary items as tuples, enumerate, zip, cartesian product
 * and range, plus For loops that run an action. Every helper except For is a lazy iterator, so its
 * work and any exception happen only as the result is enumerated.
 */
using System;
using System.Collections.Generic;

namespace PandA.Utils
{
	internal static class IterateHelper
	{
		internal static IEnumerable<(TKey, TValue)> Items<TKey, TValue>(this IDictionary<TKey, TValue> @this)
		{
			foreach (KeyValuePair<TKey, TValue> kvp in @this)
				yield return (kvp.Key, kvp.Value);
		}

		internal static IEnumerable<(int index, T item)> Enumerate<T>(this IEnumerable<T> @this)
		{
			int index = 0;
			foreach (T item in @this)
				yield return (index++, item);
		}

		/// <summary>
		/// Visits cells in row-major order, for example (0,0), (0,1), (1,0), (1,1) for a 2×2 array,
		/// because Range(T[,]) takes the product with rows outermost.
		/// </summary>
		internal static IEnumerable<(int i, int j, T item)> Enumerate<T>(this T[,] @this)
		{
			foreach ((int i, int j) in Range(@this))
				yield return (i, j, @this[i, j]);
		}

		internal static IEnumerable<(T1, T2)> Zip<T1, T2>(this (IEnumerable<T1>, IEnumerable<T2>) @this)
		{
			var iter1 = @this.Item1.GetEnumerator();
			var iter2 = @this.Item2.GetEnumerator();
			// Stops at the shorter sequence. When the first sequence ends, short-circuiting leaves
			// the second unadvanced.
			while (iter1.MoveNext() && iter2.MoveNext())
				yield return (iter1.Current, iter2.Current);
		}

		/// <summary>
		/// The second sequence is enumerated again for each item of the first, so it must be
		/// re-enumerable.
		/// </summary>
		internal static IEnumerable<(T1, T2)> Product<T1, T2>(this (IEnumerable<T1>, IEnumerable<T2>) @this)
		{
			foreach (T1 item1 in @this.Item1)
				foreach (T2 item2 in @this.Item2)
					yield return (item1, item2);
		}

		internal static IEnumerable<(int, int)> Range<T>(T[,] @this)
		{
			foreach ((int i, int j) in ValueTuple.Create<IEnumerable<int>, IEnumerable<int>>(
				Range(@this.GetLength(0)),
				Range(@this.GetLength(1))
			).Product())
				yield return (i, j);
		}

		internal static IEnumerable<int> Range<T>(T[] array) => Range(array.Length);
		internal static IEnumerable<int> Range(int stop) => Range(0, stop);
		internal static IEnumerable<int> Range(int start, int stop) => Range(start, stop, 1);
		/// <summary>
		/// The step check runs on the first MoveNext, not at the call. Range(2, 7, 2) starts i at 0
		/// and yields 2, 4 and 6, then stops at 8.
		/// </summary>
		internal static IEnumerable<int> Range(int start, int stop, int step)
		{
			if (step <= 0)
				throw new ArgumentException();

			if (start >= stop)
				yield break;

			for (int i = start - step; (i += step) < stop;)
				yield return i;
		}

		internal static void For(this int stop, Action<int> action)
		{
			foreach (int i in Range(stop))
				action(i);
		}

		internal static void For<T>(this T[] array, Action<int> action) => For(array.Length, action);

		/// <summary>
		/// The start and stop values are used as two lengths. For example, (2, 3) calls the action
		/// for (0,0), (0,1), (0,2), (1,0), (1,1) and (1,2).
		/// </summary>
		internal static void For(this (int start, int stop) @this, Action<int, int> action)
		{
			foreach ((int i, int j) in ValueTuple.Create(Range(@this.start), Range(@this.stop)).Product())
				action(i, j);
		}
	}
}
