using System;

namespace TaldeNor.CustomExtensions
{
	/// <summary>
	/// The List searches (Find, FindIndex, IndexOf, Contains) for plain arrays, plus a count of the
	/// elements that match.
	/// </summary>
	public static class ArrayExtension
	{
		/// <summary>
		/// The first element that matches, or the type's default when none does.
		/// </summary>
		public static T Find<T>(this T[] array, Predicate<T> match)
		{
			int index = Array.FindIndex(array, match);
			return index < 0 ? default(T) : array[index];
		}

		public static int FindIndex<T>(this T[] array, Predicate<T> match)
		{
			return Array.FindIndex(array, match);
		}

		public static int IndexOf<T>(this T[] array, T value)
		{
			return Array.IndexOf(array, value);
		}

		public static bool Contains<T>(this T[] array, T value)
		{
			return Array.IndexOf(array, value) >= 0;
		}

		public static int CountOf<T>(this T[] array, Predicate<T> match)
		{
			int count = 0;

			for (int i = 0; i < array.Length; ++i)
			{
				if (match(array[i]))
				{
					++count;
				}
			}

			return count;
		}
	}
}
