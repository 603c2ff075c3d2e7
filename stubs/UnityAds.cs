// Stand-in for the Unity Ads 1.x package (namespace UnityEngine.Advertisements: Advertisement, UnityAds): a plain
// stand-in, no ad network is reached. After Initialize an ad is ready on a later frame as a blank placeholder; a shown
// video reports completed on a later frame, with the reward key of AdsStandIn for the rewarded zone, and the next is
// ready again. Also holds AdsStandIn, the record and settings shared by the Chartboost and AdMob stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;

// Stand-in only: settings and what was shown.
public static class AdsStandIn {
	public static string UnityAdsRewardKey = Environment.GetEnvironmentVariable("UNITYADS_REWARD_KEY") ?? "30Coins";
	public static string UnityAdsRewardZone = Environment.GetEnvironmentVariable("UNITYADS_REWARD_ZONE") ?? "rewardedVideoZone";
	// Networks with no ad to give, comma-separated ("chartboost", "unityads", "admob"): their loads fail.
	public static string NoFill = Environment.GetEnvironmentVariable("ADS_NO_FILL") ?? "";
	// In order: "chartboost", "chartboost video", "unityads <zone>", "admob", and "banner" each time the banner comes into view.
	public static readonly List<string> Shown = new List<string>();
	public static bool BannerVisible;
	internal static readonly HashSet<string> Loaded = new HashSet<string>();

	internal static bool Fills(string network) { return !NoFill.Split(',').Select(s => s.Trim()).Contains(network); }
	public static void Reset() { Shown.Clear(); Loaded.Clear(); BannerVisible = false; UnityEngine.Advertisements.UnityAds.OnVideoCompleted = null; }
}

namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static bool isSupported { get { return true; } }
		public static bool allowPrecache { get; set; }
		public static void Initialize(string appId, bool testMode) { Load(); }
		public static bool isReady(string zoneId) { return AdsStandIn.Loaded.Contains("unityads"); }
		public static void Show(string zoneId) {
			if (!AdsStandIn.Loaded.Remove("unityads")) return;
			AdsStandIn.Shown.Add("unityads " + zoneId);
			Host.Later(() => {
				UnityAds.OnVideoCompleted?.Invoke(zoneId == AdsStandIn.UnityAdsRewardZone ? AdsStandIn.UnityAdsRewardKey : "", false);
				Load();
			});
		}
		static void Load() { Host.Later(() => { if (AdsStandIn.Fills("unityads")) AdsStandIn.Loaded.Add("unityads"); }); }
	}

	public static class UnityAds {
		public delegate void UnityAdsVideoCompleted(string rewardItemKey, bool skipped);
		public static UnityAdsVideoCompleted OnVideoCompleted;
	}
}
