/*
 * Adds an in-place random reorder to any IList, with one static Random shared by every call.
 */
using System;
using System.Collections.Generic;

namespace CelebGame.Core
{
	public static class ListExtensions
	{
		private static readonly Random random = new Random ();

		// Fisher–Yates
		public static void Shuffle<T> (this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--) {
				// j may equal i, so an item can stay where it is; lists of fewer than 2 items are
				// left unchanged.
				int j = random.Next (i + 1);
				T tmp = list [i];
				list [i] = list [j];
				list [j] = tmp;
			}
		}
	}
}
