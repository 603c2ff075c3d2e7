// Stand-in for the Google Mobile Ads Unity plugin 2.x (namespace GoogleMobileAds.Api): a plain stand-in, no ad network
// is reached. A requested ad loads on a later frame as a blank placeholder and raises AdLoaded (or AdFailedToLoad with
// "No fill" when AdsStandIn.NoFill names "admob"). A loaded banner is in view unless hidden (AdsStandIn.BannerVisible);
// a shown interstitial is recorded in AdsStandIn.Shown, opens, and is closed by the player on a later frame.
using System;
#pragma warning disable CS0067   // events of a banner nobody taps are never raised

namespace GoogleMobileAds.Api {
	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message { get; set; }
	}
	public enum AdPosition { Bottom }
	public enum Gender { Male }
	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	// Targeting only matters to a network; none is reached here.
	public class AdRequest {
		public class Builder {
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder SetBirthday(DateTime birthday) { return this; }
			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
			public Builder AddExtra(string key, string value) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView {
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		bool _loaded, _hidden, _destroyed, _visible;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd(AdRequest request) {
			UnityEngine.Host.Later(() => {
				if (_destroyed) return;
				if (!AdsStandIn.Fills("admob")) { AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }); return; }
				_loaded = true;
				Update();
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}
		public void Show() { _hidden = false; Update(); }
		public void Hide() { _hidden = true; Update(); }
		public void Destroy() { _destroyed = true; Update(); }

		void Update() {
			bool visible = _loaded && !_hidden && !_destroyed;
			if (visible && !_visible) AdsStandIn.Shown.Add("banner");
			if (visible != _visible) AdsStandIn.BannerVisible = visible;
			_visible = visible;
		}
	}

	public class InterstitialAd {
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		bool _loaded, _destroyed;

		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) {
			UnityEngine.Host.Later(() => {
				if (_destroyed) return;
				if (!AdsStandIn.Fills("admob")) { AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }); return; }
				_loaded = true;
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}
		public bool IsLoaded() { return _loaded; }
		public void Show() {
			if (!_loaded || _destroyed) return;
			_loaded = false;
			AdsStandIn.Shown.Add("admob");
			AdOpened?.Invoke(this, EventArgs.Empty);
			UnityEngine.Host.Later(() => {
				if (_destroyed) return;
				AdClosing?.Invoke(this, EventArgs.Empty);
				AdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
		public void Destroy() { _destroyed = true; _loaded = false; }
	}
}
