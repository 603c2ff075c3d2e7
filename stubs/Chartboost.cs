// Stand-in for the Chartboost SDK (namespace ChartboostSDK: CBExternal, CBLocation): a plain stand-in, no ad network is
// reached. A cached ad arrives on a later frame as a blank placeholder (unless AdsStandIn.NoFill names "chartboost");
// showing it uses it up and records it in AdsStandIn.Shown.
namespace ChartboostSDK {
	public class CBLocation {
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string _name;
		CBLocation(string name) { _name = name; }
		public override string ToString() { return _name; }
	}

	public static class CBExternal {
		public static void cacheInterstitial(CBLocation location) { Cache("chartboost", location); }
		public static bool hasInterstitial(CBLocation location) { return Has("chartboost", location); }
		public static void showInterstitial(CBLocation location) { Show("chartboost", location); }
		public static void cacheRewardedVideo(CBLocation location) { Cache("chartboost video", location); }
		public static bool hasRewardedVideo(CBLocation location) { return Has("chartboost video", location); }
		public static void showRewardedVideo(CBLocation location) { Show("chartboost video", location); }

		static void Cache(string kind, CBLocation location) {
			UnityEngine.Host.Later(() => { if (AdsStandIn.Fills("chartboost")) AdsStandIn.Loaded.Add(kind + " " + location); });
		}
		static bool Has(string kind, CBLocation location) { return AdsStandIn.Loaded.Contains(kind + " " + location); }
		static void Show(string kind, CBLocation location) {
			if (AdsStandIn.Loaded.Remove(kind + " " + location)) AdsStandIn.Shown.Add(kind);
		}
	}
}
