using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

namespace WelbeVel.MiniGames
{
	/// <summary>
	/// This helper class is for generating a random item from a given list where each item has a rarity
	/// </summary>
	public static class RarityListHelper
	{

		/// <summary>
		/// Returns the index of a random treasury item non empty using its rarity as the odds of being returned
		/// </summary>
		/// <param name="list">List.</param>
		/// <typeparam name="T">The List where all elements have a rarity.</typeparam>
		public static int GetRandomTreasuryItemsIndex<T>(this IList<T> list) where T : class, IRarity
		{
			// Draws from 0 to the summed Rarity, so each item's chance is Rarity / total. With
			// rarities 1, 3, 6, item 2 is picked 60% of the time.
			if (list.Count == 0) return -1;

			int totalWeight = 0;
			foreach (T treasuryItem in list)
			{
				totalWeight += treasuryItem.Rarity;
			}

			int randomNumber = UnityEngine.Random.Range(0, totalWeight);
			totalWeight = 0;

			for (int i = 0; i < list.Count; ++i)
			{
				totalWeight += list[i].Rarity;
				if (randomNumber < totalWeight)
				{
					return i;
				}
			}

			// This is reached only when no bucket takes the draw, for example when the total is 0
			// and Range returns 0.
			return list.Count - 1;
		}

		public static int GetMultipliedRandomTreasuryItemsIndex<T>(this IList<T> list, float multiplier = 1) where T : class, IRarity
		{
			if (list.Count == 0) return -1;

			int totalWeight = 0;
			// Rolls out of a fixed 100 instead of the list total, walking the list from the end.
			// Any unclaimed share of the 100 falls through to index 0.
			int randomNumber = UnityEngine.Random.Range(0, 100);

			for (int i = list.Count - 1; i > -1; --i)
			{
				// The scaled rarities are rounded. For example, a rarity of 5 with a multiplier of
				// 1.5 gives 8.
				totalWeight += Mathf.RoundToInt(list[i].Rarity * multiplier);

				if (randomNumber < totalWeight)
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns the index of a random treasury item given the rarity which is the odds to be pulled
		/// </summary>
		/// <param name="list">List.</param>
		/// <typeparam name="T">The List where all elements have a rarity.</typeparam>
		public static int GetRandomTreasuryItemsIndex<T>(this IList<T> list, Type[] supportedTypes, int minRarity, int maxRarity) where T : class, IRarity
		{
			if (list.Count == 0) return -1;

			int totalWeight = 0;
			List<int> itemsInRangeIndexes = new List<int>();

			for (int i = 0; i < list.Count; ++i)
			{
				T item = list[i];

				// A null or empty supportedTypes array means no type filter. The match is on the
				// exact runtime type, not on subclasses.
				if (supportedTypes != null && supportedTypes.Length > 0)
				{
					if (!supportedTypes.Contains(list[i].GetType())) continue;
				}

				if (item.Rarity >= minRarity && item.Rarity <= maxRarity)
				{
					totalWeight += item.Rarity;
					itemsInRangeIndexes.Add(i);
				}
			}

			int randomNumber = UnityEngine.Random.Range(0, totalWeight);
			totalWeight = 0;

			for (int i = 0; i < itemsInRangeIndexes.Count; ++i)
			{
				int itemIndex = itemsInRangeIndexes[i];

				T item = list[itemIndex];
				totalWeight += item.Rarity;

				if (randomNumber < totalWeight)
				{
					return itemIndex;
				}
			}

			// If no item fits the range, -1 is returned; otherwise the fallback is the last
			// index that fits the range and the types.
			return itemsInRangeIndexes.Count > 0 ? itemsInRangeIndexes[itemsInRangeIndexes.Count - 1] : -1;
		}

		/// <summary>
		/// Gets a random treasury item from a given list where all the items have a rarity factor
		/// </summary>
		/// <returns>The random treasury item.</returns>
		/// <param name="list">List.</param>
		/// <typeparam name="T">Class implementing treasury item</typeparam>
		public static T GetRandomTreasuryItem<T>(this IList<T> list) where T : class, IRarity
		{
			int index = list.GetRandomTreasuryItemsIndex<T>();

			if (index == -1) return null;

			return list[index];
		}

		/// <summary>
		/// Gets a random treasury item from a given list where the treasure items has a rarity
		/// that is within a given range
		/// </summary>
		/// <returns>The random treasury item.</returns>
		/// <param name="list">List.</param>
		public static T GetRandomTreasuryItem<T>(this IList<T> list, Type[] supportedTypes, int minRarity, int maxRarity) where T : class, IRarity
		{
			int index = list.GetRandomTreasuryItemsIndex<T>(supportedTypes, minRarity, maxRarity);

			if (index == -1) return null;

			return list[index];
		}

		/// <summary>
		/// Gets the a selection of random treasury items within a given List of T. Items are picked
		/// based on a weight. A weight is the total amount of rarity that might be used, therefore
		/// there is a limit in the amounf of items that can be selected based on how large their rarities are.
		/// </summary>
		/// <returns>The random treasury items.</returns>
		/// <param name="_list">List.</param>
		/// <param name="supportedTypes">Supported types.</param>
		/// <param name="minRarity">Minimum Rarity.</param>
		/// <param name="maxRarity">Maximum Rarity.</param>
		/// <param name="maxItems">Max items to be picked.</param>
		public static IList<T> GetRandomTreasuryItems<T>(this IList<T> _list, Type[] supportedTypes, int minRarity, int maxRarity, int maxItems)
			where T : class, IRarity, ICloneable
		{
			// Here supportedTypes must be non-null, unlike the index overload.
			T[] list = Array.FindAll(_list.ToArray(), x => x.Rarity >= minRarity && x.Rarity <= maxRarity && supportedTypes.Contains(x.GetType()));
			IList<T> randomTreasuryItems;
			List<T> newRandomTreasuryItems = new List<T>();
			// A budget of 100 is spent by each pick's Rarity, but candidates are filtered by
			// Weight. Picks can repeat, and each one is cloned.
			int totalWeight = 100;
			while (totalWeight > 0 && maxItems > 0)
			{
				randomTreasuryItems = Array.FindAll(list, x => x.Weight <= totalWeight && supportedTypes.Contains(x.GetType()));
				if (randomTreasuryItems == null || randomTreasuryItems.Count == 0)
				{
					totalWeight = 0;
					break;
				}

				T item = randomTreasuryItems[randomTreasuryItems.GetRandomTreasuryItemsIndex()];
				totalWeight -= item.Rarity;
				newRandomTreasuryItems.Add((T)item.Clone());
				maxItems--;
			}

			return newRandomTreasuryItems;
		}
	}
}
