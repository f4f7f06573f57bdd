/*
 * Keeps one shared Random for a shuffle extension that reorders a list in place.
 */
using System;
using System.Collections.Generic;

namespace telverio
{
	public static class Other
	{
		private static readonly Random random = new Random();

		/// <summary>
		/// Shuffles the list in place (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				// j can be any index from 0 to i, so an item may stay where it is.
				int j = random.Next(i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
