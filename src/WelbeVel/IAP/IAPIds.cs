/*
 * Serializable data pairing one global product id with per-platform ids; GetPlatform always
 * returns Android.
 */
using UnityEngine;
using System;

namespace WelbeVel.IAP
{
    [Serializable]
    public class PlatformId {
        public string Id;
        public Platform Platform;
    }

	[Serializable]
	public class IAPIds {
		public string GlobalId;
		public PlatformId[] PlatformIds;

		public IAPIds(string globalId, PlatformId[] platformIds) {
			GlobalId = globalId;
			PlatformIds = platformIds;
		}

        public IAPIds()
        {

        }

        public static Platform GetPlatform() {
			return Platform.Android;
		}
	}
}
