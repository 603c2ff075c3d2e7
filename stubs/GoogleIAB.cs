// Stand-in for Prime31's Google IAB plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo, Prime31.Utils):
// a plain stand-in, Google Play billing is not rebuilt. Every answer is an event on a later frame. Nobody pays here:
// a purchase fails unpaid unless a test's own call GoogleIABStandIn.PayNextPurchase() makes the next one pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Stand-in only: the account's owned (not yet consumed) purchases and the tests' pay switch.
public static class GoogleIABStandIn {
	public static readonly List<GooglePurchase> Owned = new List<GooglePurchase>();
	internal static bool PayNext, Started;
	public static void PayNextPurchase() { PayNext = true; }
	public static void Reset() { Owned.Clear(); PayNext = Started = false; GoogleIABManager.Unsubscribe(); }
}

public static class GoogleIAB {
	public static void init(string publicKey) { GoogleIABManager.Init(publicKey); }
	public static void queryInventory(string[] skus) { GoogleIABManager.Query(skus); }
	public static void purchaseProduct(string sku) { GoogleIABManager.Purchase(sku); }
	public static void consumeProduct(string sku) { GoogleIABManager.Consume(sku); }
}

public class GoogleIABManager {
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void Unsubscribe() {
		billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
		purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
	}

	static void Later(Action a) { UnityEngine.Host.Later(a); }

	internal static void Init(string publicKey) {
		Later(() => {
			// This stub uses the key only to test that it is not empty, while the plugin uses it
			// to verify purchase signatures.
			if (string.IsNullOrEmpty(publicKey)) { billingNotSupportedEvent?.Invoke("No public key given"); return; }
			GoogleIABStandIn.Started = true;
			billingSupportedEvent?.Invoke();
		});
	}

	internal static void Query(string[] skus) {
		Later(() => {
			if (!GoogleIABStandIn.Started) { queryInventoryFailedEvent?.Invoke("Billing is not set up: init first"); return; }
			var infos = skus.Select(s => new GoogleSkuInfo { productId = s }).ToList();
			queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(GoogleIABStandIn.Owned), infos);
		});
	}

	internal static void Purchase(string sku) {
		Later(() => {
			string error = !GoogleIABStandIn.Started ? "Billing is not set up: init first"
				: GoogleIABStandIn.Owned.Any(p => p.productId == sku) ? "Item already owned: " + sku
				: !GoogleIABStandIn.PayNext ? "Unpaid: the user did not pay for " + sku : null;
			if (error != null) { purchaseFailedEvent?.Invoke(error); return; }
			GoogleIABStandIn.PayNext = false;
			var purchase = new GooglePurchase { productId = sku, orderId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20),
				purchaseToken = Guid.NewGuid().ToString("N"), purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			GoogleIABStandIn.Owned.Add(purchase);
			// This stub always passes an empty signature, while the plugin passes the purchase
			// data together with Google Play's signature for verification.
			purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.ToString(), "");
			purchaseSucceededEvent?.Invoke(purchase);
		});
	}

	internal static void Consume(string sku) {
		Later(() => {
			var purchase = GoogleIABStandIn.Owned.FirstOrDefault(p => p.productId == sku);
			if (purchase == null) { consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku); return; }
			GoogleIABStandIn.Owned.Remove(purchase);
			consumePurchaseSucceededEvent?.Invoke(purchase);
		});
	}
}

public class GooglePurchase {
	public string productId { get; set; }
	public string orderId { get; set; }
	public string purchaseToken { get; set; }
	public long purchaseTime { get; set; }
	public override string ToString() {
		return "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + purchaseTime + ",\"purchaseToken\":\"" + purchaseToken + "\"}";
	}
}

// Only the product id is known here: there is no store catalogue to give titles or prices.
public class GoogleSkuInfo {
	public string productId { get; set; }
	public string title { get; set; }
	public string price { get; set; }
	public override string ToString() { return "<GoogleSkuInfo> productId: " + productId; }
}

namespace Prime31 {
	public static class Utils {
		public static void logObject(object obj) {
			var list = obj as IEnumerable;
			UnityEngine.Debug.Log(list == null || obj is string ? "" + obj : "[" + string.Join(", ", list.Cast<object>()) + "]");
		}
	}
}
