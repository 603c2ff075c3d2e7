/*
 * Builds the music manager with one-sample clips, the pause window and pause button, the
 * MessageWindow with its window prefabs, and the map's shop and buy-life buttons. ShowWindows
 * scans every live object to print the open windows. It recognises a window by its name or by its
 * parent being the MessageWindow object. Parts then turns each window into its texts and tappable
 * buttons. Button and ShopButton are the builders used throughout, and shop buttons are named from
 * their product code.
 */
using System.Text;
using UnityEngine;

public static partial class Scene {
	// Sound ids the game plays (PlaySE's first argument).
	static readonly int[] SoundIds = { 1, 2, 3, 7, 8, 11, 16, 18, 19, 31, 32 };

	// The managers that live on objects: MusicManager with its blank clips.
	static partial void BuildManagers() {
		MusicManager music = Add<MusicManager>(Obj("MusicManager", null));
		// A clip of 1 sample on 1 channel at 44100 Hz fills the slot with no real sound.
		music.buttonClickClip = AudioClip.Create("ButtonClick", 1, 1, 44100, false);
		// 33 slots make the largest id, 32, a valid index. Slots for ids not in SoundIds stay
		// null.
		music.seClips = new AudioClip[33];
		foreach(int id in SoundIds) {
			music.seClips[id] = AudioClip.Create("SE" + id, 1, 1, 44100, false);
		}
	}

	// MessageWindow and its window prefabs, the pause window, the pause button on the game screen,
	// the training banner and the buy-life button on the map.
	static partial void BuildWindows() {
		GameObject pausePanel = Prefab("PausePanel");
		Label(pausePanel, "Pause-Label", "Paused");
		Button<PauseBackButton>(pausePanel, "PauseBack-Button", "Back to map");
		Button<PauseRestartButton>(pausePanel, "PauseRestart-Button", "Restart: 500 coins");
		Button<MessageWindowButton>(pausePanel, "PauseResume-Button", "Resume").action = "Resume";
		// Clones of this prefab are named PausePanel(Clone), which is the name ShowWindows looks
		// for.
		Add<PauseWindow>(Obj("PauseWindow", Root)).pauseWindowPrefab = pausePanel;

		GameObject anchor = Engine.transform.FindChild("Anchor").gameObject;
		// Engine's Anchor child must exist, as BuildGame also requires.
		Button<PauseButton>(anchor, "Pause-Button", "Pause");

		MessageWindow windows = Add<MessageWindow>(Obj("MessageWindow", Root));

		GameObject trainingBanner = Obj("TrainingBanner", anchor);
		windows.trainingLabel = Label(trainingBanner, "TrainingBanner-Label", "");
		windows.trainingBanner = trainingBanner;
		// The training banner sits on the game screen and starts hidden. ShowWindows prints it by
		// name while it is active.
		trainingBanner.SetActive(false);

		GameObject warning = Prefab("WarningWindow");
		Label(warning, "Warning-Label", "");
		Button<MessageWindowButton>(warning, "WarningOK-Button", "OK");
		windows.warningPrefab = warning;

		GameObject shop = Prefab("CoinShopWindow");
		Label(shop, "Shop-Label", "Coin shop");
		// Each product code names its button Buy<code>-Button and is stored as the
		// CoinShopButton's product, so 2000C gives Buy2000C-Button.
		ShopButton(shop, "2000C", "2000 coins");
		ShopButton(shop, "5000C", "5000 coins");
		ShopButton(shop, "12000C", "12000 coins");
		ShopButton(shop, "21000C", "21000 coins");
		ShopButton(shop, "32000C", "32000 coins");
		ShopButton(shop, "45000C", "45000 coins");
		ShopButton(shop, "99999C", "99999 coins");
		ShopButton(shop, "2MIN", "+2 minutes");
		ShopButton(shop, "5MIN", "+5 minutes");
		ShopButton(shop, "REMOVEAD", "Remove ads");
		ShopButton(shop, "FULL", "Full pack");
		// The free-coins button is named on its own rather than through ShopButton, so its name
		// has no Buy prefix.
		Button<CoinShopButton>(shop, "FreeCoins-Button", "Watch a video: 50 coins").product = "FreeCoins";
		Button<MessageWindowButton>(shop, "ShopClose-Button", "Close");
		windows.coinShopPrefab = shop;

		GameObject failed = Prefab("StageFailedWindow");
		Label(failed, "Failed-Label", "Time is up!");
		// The failed window reuses the pause window's restart and back scripts.
		Button<PauseRestartButton>(failed, "FailedRestart-Button", "Restart: 500 coins");
		Button<PauseBackButton>(failed, "FailedBack-Button", "Back to map");
		windows.stageFailedPrefab = failed;

		GameObject review = Prefab("ReviewWindow");
		Label(review, "Review-Label", "Enjoying the game? Rate us and get 5000 coins!");
		Button<ReviewWindowOKButton>(review, "ReviewOK-Button", "Rate us");
		Button<MessageWindowButton>(review, "ReviewLater-Button", "Later");
		windows.reviewPrefab = review;

		GameObject share = Prefab("DailyShareWindow");
		Label(share, "DailyShare-Label", "Share the game once a day and restart free all day!");
		Button<MessageWindowButton>(share, "DailyShare-Button", "Share").action = "DailyShare";
		Button<CloseDailyShareButton>(share, "CloseDailyShare-Button", "Close");
		windows.dailySharePrefab = share;

		GameObject request = Prefab("FriendRequestWindow");
		Label(request, "RequestName-Label", "");
		Label(request, "RequestMessage-Label", "");
		Button<MessageWindowButton>(request, "GiveLife-Button", "Give a life").action = "GiveLife";
		Button<MessageWindowButton>(request, "RequestLater-Button", "Later");
		Button<MessageWindowButton>(request, "RequestOK-Button", "OK");
		windows.friendRequestPrefab = request;

		// These two buttons live on the map itself rather than in a window.
		Button<MessageWindowButton>(Map, "Shop-Button", "+").action = "Shop";
		BuyLifeByCoinsButton buyLife = Button<BuyLifeByCoinsButton>(Map, "BuyLife-Button", "Buy lives");
		buyLife._priceLabel = Label(buyLife.gameObject, "BuyLifePrice-Label", "0");
	}

	// A button: its sprite, its caption and its script.
	static T Button<T>(GameObject parent, string name, string caption) where T : Component {
		GameObject button = Obj(name, parent);
		Add<UISprite>(button).spriteName = "button";
		// Unlike SocialButton, this always adds a Caption label.
		Label(button, "Caption", caption);
		return Add<T>(button);
	}

	static void ShopButton(GameObject shop, string product, string caption) {
		Button<CoinShopButton>(shop, "Buy" + product + "-Button", caption).product = product;
	}

	static partial void ShowWindows(StringBuilder sb) {
		// Every object from Host.Objects is tested, and null or inactive ones are skipped.
		foreach(GameObject go in Host.Objects()) {
			if(go == null || !go.activeInHierarchy) {
				continue;
			}
			Transform parent = go.transform.parent;
			// A window is a PausePanel clone, any child of the object holding MessageWindow, or
			// the training banner by name.
			bool window = go.name == "PausePanel(Clone)"
				|| (parent != null && parent.gameObject.GetComponent(typeof(MessageWindow)) != null)
				|| go.name == "TrainingBanner";
			if(window) {
				// The (Clone) suffix that Unity adds to instantiated objects is removed for
				// printing.
				sb.AppendLine("window " + go.name.Replace("(Clone)", "") + ":" + Parts(go));
			}
			if(go.name == "BuyLife-Button") {
				// The map's buy-life button prints its price line whenever it is active.
				sb.AppendLine("buy lives: " + ((BuyLifeByCoinsButton)go.GetComponent(typeof(BuyLifeByCoinsButton)))._priceLabel.text + " coins [BuyLife-Button] [Shop-Button]");
			}
		}
	}

	// The window's texts and the buttons that can be tapped now, as [name: caption].
	static string Parts(GameObject window) {
		StringBuilder sb = new StringBuilder();
		// Only active direct children are read; anything deeper shows up only through a child's
		// Labels.
		for(int i = 0; i < window.transform.childCount; i++) {
			GameObject child = window.transform.GetChild(i).gameObject;
			if(!child.activeInHierarchy) {
				continue;
			}
			// A child named ...-Button prints as [name: caption]. Any other child prints only when
			// it has label text.
			if(child.name.EndsWith("-Button")) {
				sb.Append(" [").Append(child.name).Append(": ").Append(Labels(child)).Append("]");
			} else if(Labels(child).Length > 0) {
				sb.Append(" ").Append(Labels(child));
			}
		}
		return sb.ToString();
	}
}
