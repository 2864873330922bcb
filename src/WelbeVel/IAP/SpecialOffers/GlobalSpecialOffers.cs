/*
 * Keeps a PlayerPrefs-backed list of group ids, each with an expiry tick, and answers whether a
 * group is still active. The list loads lazily once per session and drops expired entries as it
 * does. Each Subscribe or Unsubscribe writes the list back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.IAP.SpecialOffers
{
    public static class GlobalSpecialOffers {
		[Serializable]
		public class SpecialOfferInfo {
			public string Id;
			public long Time;
		}

		/// <summary>
		/// Null until the first Load.
		/// </summary>
		static List<SpecialOfferInfo> _groups;

		static void Load() {
			if (_groups == null) {
				_groups = Serialize.SerializeToString.XmlDeserializeFromString<List<SpecialOfferInfo>>(PlayerPrefs.GetString("GlobalSpecialOffers", string.Empty))
						  ?? new List<SpecialOfferInfo>();
				// Look for already completed global offers
				for (var i = 0; i < _groups.Count; i++) {
					if (_groups[i].Time - DateTime.UtcNow.Ticks < 0) {
						_groups.RemoveAt(i);
						// Steps back so that the entry shifted into slot i is not skipped.
						i--;
					}
				}
			}
		}
		static void Save() {
			PlayerPrefs.SetString("GlobalSpecialOffers", Serialize.SerializeToString.XmlSerializeToString(_groups));
		}

		public static void Subscribe(string IAPGroup, DateTime time) {
			Subscribe(IAPGroup, time.Ticks);
		}

		/// <summary>
		/// Replaces any existing entry for the group, so lookups return the newest time.
		/// </summary>
		public static void Subscribe(string IAPGroup, long time) {
			Load();
			var newInfo = new SpecialOfferInfo();
			newInfo.Id = IAPGroup;
			newInfo.Time = time;

			_groups.RemoveAll(a => a.Id == IAPGroup);
			_groups.Add(newInfo);

			Save();
		}

		public static void Unsubscribe(string IAPGroup) {
			Load();
			_groups.RemoveAll(a => a.Id == IAPGroup);

			Save();
		}

		public static SpecialOfferInfo GetGroup(string IAPGroup) {
			Load();
			var info = _groups.FindIndex(a => a.Id == IAPGroup);
			if (info == -1) {
				return null;
			}
			// An expired entry is dropped in memory only; storage keeps it until the next Save, or
			// until the next session's Load prunes it.
			if (_groups[info].Time - DateTime.UtcNow.Ticks < 0) {
				_groups.RemoveAt(info);
				return null;
            }
			return _groups[info];
		}

		public static bool IsActive(string IAPGroup) {
			return GetGroup(IAPGroup) != null;
		}
	}
}
