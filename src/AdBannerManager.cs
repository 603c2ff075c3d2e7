using UnityEngine;
#if UNITY_ANDROID
using GoogleMobileAds.Api;
#endif


public class AdBannerManager : MonoBehaviour
{
	private const string MY_AD_LOG = "MyAdLog";
	private const string RECORD_NAME = "AdDisabled";
	public const int DEFINE_BANNER_HEIGHT = (int)(76 * 1.125f); 
#if UNITY_ANDROID
	private BannerView bannerView;
	private InterstitialAd interstitial;
#endif

	private static AdBannerManager _instance;

	private int adDisabled;
	
	private bool requesting;

	bool useriAD;

#if UNITY_ANDROID
	string admobBannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
	string admobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
#endif

	bool userAdmob = true;
	private const int INTERSTITIAL_TYPE_CB = 1;
	private const int INTERSTITIAL_TYPE_UPSIGHT = 2;
	private const int INTERSTITIAL_TYPE_ADMOB = 3;
	private const int INTERSTITIAL_TYPE_MAX = 4;
	private int interstitialNextType = INTERSTITIAL_TYPE_CB; 

	// Use this for initialization
	void Awake ()
	{
		userAdmob = true;

		useriAD = false;

		#if !UNITY_ANDROID
		useriAD = true;
		#else
		//Android

		useriAD = false;
		if((Screen.height * 640f/Screen.width - 960f)/2 >= DEFINE_BANNER_HEIGHT)
		{
			//use admob
			userAdmob = true;
		}
		else
		{
			userAdmob = false;
		}

		#endif

		adDisabled = PlayerPrefs.GetInt (RECORD_NAME);
	}

	void OnBannerClicked() {
		Debug.Log("iAD Banner Clicked!\n");
	}
	
	void OnBannerLoaded() {
		Debug.Log("iAD Banner Loaded!\n");
	}

	// Use this for initialization
	void Start ()
	{
		_instance = this;
		adDisabled = PlayerPrefs.GetInt (RECORD_NAME);

		InterstitialADInit ();

		#if UNITY_ANDROID
		if (userAdmob) {

			RequestBanner ();

			if (adDisabled == 1) {
				bannerView.Hide ();
			} else {
				bannerView.Show ();
			}

		}
		#endif
	}

	public static bool WillDisplayAD()
	{
		int flag = PlayerPrefs.GetInt (RECORD_NAME);
		if (flag == 1) {
			return false;
		}
		#if UNITY_ANDROID
		if((Screen.height * 640f/Screen.width - 960f)/2 >= DEFINE_BANNER_HEIGHT)
		{
			return true;
		}
		#else		
		return true;				
		#endif
		return false;

	}

	public static AdBannerManager GetInstance()
	{
		return _instance;
	}

	public static bool IsAdDisabled()
	{
		int disable = 0;

		disable = PlayerPrefs.GetInt (RECORD_NAME);
		if (disable == 1) {
			return true;
		}
		return false;
	}

	public void DisableAd()
	{
		adDisabled = 1;
		PlayerPrefs.SetInt (RECORD_NAME, adDisabled);
		PlayerPrefs.Save ();
		
		if (useriAD) {
		#if UNITY_ANDROID
		} else if(userAdmob && bannerView != null) {
			bannerView.Hide ();
		#endif
		}
	}

	public void EnableAd()
	{
		adDisabled = 0;
		PlayerPrefs.SetInt (RECORD_NAME, adDisabled);
		PlayerPrefs.Save ();

		if (useriAD) {
		#if UNITY_ANDROID
		} else if(userAdmob && bannerView != null) {
			bannerView.Show ();
		#endif
		}
	}

	#region InterstitialAD

	private void InterstitialADInit(){
		if(!UserManager.GetInstance().AdDisabled){
			Debug.Log("MyAdLog  @@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call CBBinding init");

			ChartboostSDK.CBExternal.cacheInterstitial(ChartboostSDK.CBLocation.Default);

			#if UNITY_ANDROID
			RequestInterstitial ();
			#endif
		}
	}
	
	void PrecacheInterstitialAD(int adType)
	{
		switch (adType) {
		case INTERSTITIAL_TYPE_CB:
			break;
		case INTERSTITIAL_TYPE_UPSIGHT:
			break;
		case INTERSTITIAL_TYPE_ADMOB:
			break;
		default:
			break;
		}
	}

	public void ShowInterstitialAD()
	{
		if(!UserManager.GetInstance().AdDisabled)
		{
			Debug.Log("MyAdLogMMMMMMMMMMM  CB cache = "+ChartboostSDK.CBExternal.hasInterstitial(ChartboostSDK.CBLocation.Default));
			Debug.Log("MyAdLog  MMMMMMMMMMM  Unity cache = "+UnityEngine.Advertisements.Advertisement.isReady("defaultVideoAndPictureZone"));

			#if UNITY_ANDROID
			Debug.Log("MyAdLogMMMMMMMMMMM  Admob cache = "+interstitial.IsLoaded());
			#endif

			int tryAd = interstitialNextType;

			int displayedAd = 0;//none

			for(int i= 0 ; i< 3; i++)
			{

				switch (tryAd) {
				case INTERSTITIAL_TYPE_CB:
					if(ChartboostSDK.CBExternal.hasInterstitial(ChartboostSDK.CBLocation.Default))
					{
						Debug.Log("MyAdLog  ShowInterstitialAD  enter  Displayed Chartboost ==== ");
						i = 100;
						interstitialNextType = INTERSTITIAL_TYPE_UPSIGHT;
						ChartboostSDK.CBExternal.showInterstitial(ChartboostSDK.CBLocation.Default);
						displayedAd = INTERSTITIAL_TYPE_CB;
					}
					break;
				case INTERSTITIAL_TYPE_UPSIGHT:
					if (UnityEngine.Advertisements.Advertisement.isReady ("defaultVideoAndPictureZone")) {
						Debug.Log("MyAdLog  ShowInterstitialAD  enter  Displayed Unity ==== ");
						i = 100;
						interstitialNextType = INTERSTITIAL_TYPE_ADMOB;
						Debug.Log ("MyAdLogHas cached unity ads. Display it");
						UnityEngine.Advertisements.Advertisement.Show("defaultVideoAndPictureZone");
						displayedAd = INTERSTITIAL_TYPE_UPSIGHT;
					}
					break;
				case INTERSTITIAL_TYPE_ADMOB:

					#if UNITY_ANDROID
					if (interstitial.IsLoaded()) {
						Debug.Log("MyAdLog  ShowInterstitialAD  enter  Displayed AdMob ==== ");
						i = 100;
						interstitialNextType = INTERSTITIAL_TYPE_CB;
						interstitial.Show();
						displayedAd = INTERSTITIAL_TYPE_ADMOB;
					}
					#endif
					break;
				}
				tryAd++;
				if(tryAd >= INTERSTITIAL_TYPE_MAX)
				{
					tryAd = INTERSTITIAL_TYPE_CB;
				}
			}
			switch (displayedAd) {
			case 0:
				//no ad, cache all
				Debug.Log("MyAdLog  _+_+_+_+_+_+_+_+  start cache all ADS");
				#if UNITY_ANDROID
				RequestInterstitial();
				#endif
				ChartboostSDK.CBExternal.cacheInterstitial(ChartboostSDK.CBLocation.Default);
				break;
			case INTERSTITIAL_TYPE_CB:
				//Chartboost
				Debug.Log("MyAdLog  MMMMMMMMMMM  start cache CB and unity and Admob");
				if(!ChartboostSDK.CBExternal.hasInterstitial(ChartboostSDK.CBLocation.Default))
				{
					Debug.Log("MyAdLog_+_+_+_+_+_+_+_+  start cache CB");
					ChartboostSDK.CBExternal.cacheInterstitial(ChartboostSDK.CBLocation.Default);
				}
				#if UNITY_ANDROID
				if(!interstitial.IsLoaded())
				{
					Debug.Log("MyAdLog_+_+_+_+_+_+_+_+  start cache Admob");
					RequestInterstitial();
				}
				#endif
				break;
			case INTERSTITIAL_TYPE_UPSIGHT:
				//Unity
				Debug.Log("MyAdLogMMMMMMMMMMM  start cache CB and Admob");
				if(!ChartboostSDK.CBExternal.hasInterstitial(ChartboostSDK.CBLocation.Default))
				{
					Debug.Log("MyAdLog_+_+_+_+_+_+_+_+  start cache CB");
					ChartboostSDK.CBExternal.cacheInterstitial(ChartboostSDK.CBLocation.Default);
				}
				#if UNITY_ANDROID
				if(!interstitial.IsLoaded())
				{
					Debug.Log("MyAdLog_+_+_+_+_+_+_+_+  start cache ADmob");
					RequestInterstitial();
				}
				#endif
				break;
			case INTERSTITIAL_TYPE_ADMOB:
				//admob
				Debug.Log("MyAdLogMMMMMMMMMMM  start cache CB and Upsight");
				if(!ChartboostSDK.CBExternal.hasInterstitial(ChartboostSDK.CBLocation.Default))
				{
					Debug.Log("MyAdLog_+_+_+_+_+_+_+_+  start cache CB");
					ChartboostSDK.CBExternal.cacheInterstitial(ChartboostSDK.CBLocation.Default);
				}
				
				break;
			}
		}
		
	}

	#endregion

	#region AdmobAPI
	#if UNITY_ANDROID

	private void RequestBanner ()
	{
		Debug.Log("MyAdLog  RequestBanner enter---");

		if (bannerView != null) {
			bannerView.Destroy();
			bannerView = null;
		}

		bannerView = new BannerView(admobBannerId, AdSize.SmartBanner, AdPosition.Bottom);
		// Register for ad events.
		bannerView.AdLoaded += HandleAdLoaded;
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;
		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());

	}

	private void RequestInterstitial ()
	{
		Debug.Log("MyAdLog  RequestInterstitial  enter");

		if (interstitial != null) {
			interstitial.Destroy();
			interstitial = null;
		}
		
		// Create an interstitial.
		interstitial = new InterstitialAd(admobInterstitialId);
		// Register for ad events.
		interstitial.AdLoaded += HandleInterstitialLoaded;
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.AdOpened += HandleInterstitialOpened;
		interstitial.AdClosing += HandleInterstitialClosing;
		interstitial.AdClosed += HandleInterstitialClosed;
		interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		// Load an interstitial ad.
		interstitial.LoadAd(createAdRequest());
	}
	
	// Returns an ad request with custom ad targeting.
	private AdRequest createAdRequest ()
	{
		return new AdRequest.Builder()
			.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new System.DateTime(1985, 1, 1))
				.TagForChildDirectedTreatment(false)
				.AddExtra("color_bg", "9B30FF")
				.Build();
	}

	private void ShowInterstitial ()
	{
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		} else {
			print("Interstitial is not ready yet.");
		}
	}

	#region Banner callback handlers

	public void HandleAdLoaded (object sender, System.EventArgs args)
	{
		print("HandleAdLoaded event received.");
		
		if(userAdmob && !IsAdDisabled())
		{
			bannerView.Show();
		}
	}

	public void HandleAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: "
		      + args.Message);
		RequestBanner ();
	}
	
	public void HandleAdOpened (object sender, System.EventArgs args)
	{
		print("HandleAdOpened event received");
	}
	
	void HandleAdClosing (object sender, System.EventArgs args)
	{
		print("HandleAdClosing event received");
	}

	public void HandleAdClosed (object sender, System.EventArgs args)
	{
		print("HandleAdClosed event received");
	}
	
	public void HandleAdLeftApplication (object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}

	#endregion
	#region Interstitial callback handlers
	
	public void HandleInterstitialLoaded (object sender, System.EventArgs args)
	{
		Debug.Log("MyAdLog  HandleInterstitialLoaded event received.");
		print("HandleInterstitialLoaded event received.");
	}
	
	public void HandleInterstitialFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("MyAdLog  HandleInterstitialFailedToLoad event received with message: "
		          + args.Message);
		print("HandleInterstitialFailedToLoad event received with message: "
		      + args.Message);
	}
	
	public void HandleInterstitialOpened (object sender, System.EventArgs args)
	{
		print("HandleInterstitialOpened event received");
	}
	
	void HandleInterstitialClosing (object sender, System.EventArgs args)
	{
		print("HandleInterstitialClosing event received");
	}
	
	public void HandleInterstitialClosed (object sender, System.EventArgs args)
	{
		print("HandleInterstitialClosed event received");
		RequestInterstitial();
	}
	
	public void HandleInterstitialLeftApplication (object sender, System.EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}

	#endregion
	#endif
	#endregion

	
}
