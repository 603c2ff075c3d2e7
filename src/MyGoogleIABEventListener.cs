/*
 * Connects the billing plugin's static events to the game. Once billing is reported as supported,
 * it queries the store for the eleven product ids. When a purchase succeeds, it hands the game a
 * matching purchase code and consumes the item. A failed purchase is passed on as a FAIL code,
 * while query and consume results are only logged. Handlers are attached in OnEnable and detached
 * in OnDisable, so events reach this object only while it is enabled.
 */
using UnityEngine;
 
public class MyGoogleIABEventListener : MonoBehaviour {
    

	
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	
	/// <summary>
	/// Each removal must match an addition in OnEnable. A handler left on a static event would keep
	/// the disabled or destroyed component referenced and would still be called.
	/// </summary>
	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}


	void billingSupportedEvent()
	{
		Debug.Log( GetType() + "billingSupportedEvent" );
    	// These ids must stay identical to the ones IAPConnection buys and the ones matched in
    	// purchaseSucceededEvent; otherwise the product is missing from the query, or its purchase
    	// grants nothing.
    	string[] products = new string[] {
            "js3_2000coins","js3_5000coins","js3_12000coins","js3_21000coins","js3_32000coins","js3_45000coins","js3_99999coins","js3_2min","js3_5min","js3_removead","js3_fullpack"
    	};
        GoogleIAB.queryInventory(products);
	}


	void billingNotSupportedEvent( string error )
	{
		Debug.Log( GetType() + "billingNotSupportedEvent: " + error );
	}

	/// <summary>
	/// Only logs the counts and each sku's id, title and price. Nothing is stored, so prices are
	/// not passed to the game from here.
	/// </summary>
	void queryInventorySucceededEvent( System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus )
	{
		Debug.Log( GetType() + string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		// Find each product information.
		for(int i = 0; i < skus.Count; i ++){
			Debug.Log(GetType() + " sku[" + i + "].productId=" + skus[i].productId);
			Debug.Log(GetType() + " sku[" + i + "].title=" + skus[i].title);
			Debug.Log(GetType() + " sku[" + i + "].price=" + skus[i].price);
		}
	}


	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( GetType() + "queryInventoryFailedEvent: " + error );
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( GetType() + "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature  );
	}

	/// <summary>
	/// The checks are separate ifs rather than else-ifs, but the ids are distinct, so at most one
	/// branch runs. An id not in the list grants nothing and is not consumed. Granting happens
	/// before consuming, so the game is credited even if the later consume fails.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( GetType() + "purchaseSucceededEvent: " + purchase );
		if(purchase.productId.Equals("js3_2000coins")) {
            GameEngine.GetInstance().PurchaseCorns("2000C");
		    GoogleIAB.consumeProduct("js3_2000coins");
		}
		if(purchase.productId.Equals("js3_5000coins")) {
            GameEngine.GetInstance().PurchaseCorns("5000C");
		    GoogleIAB.consumeProduct("js3_5000coins");
		}
		if(purchase.productId.Equals("js3_12000coins")) {
            GameEngine.GetInstance().PurchaseCorns("12000C");
		    GoogleIAB.consumeProduct("js3_12000coins");
		}
		if(purchase.productId.Equals("js3_21000coins")) {
            GameEngine.GetInstance().PurchaseCorns("21000C");
		    GoogleIAB.consumeProduct("js3_21000coins");
		}
		if(purchase.productId.Equals("js3_32000coins")) {
            GameEngine.GetInstance().PurchaseCorns("32000C");
		    GoogleIAB.consumeProduct("js3_32000coins");
		}
		if(purchase.productId.Equals("js3_45000coins")) {
            GameEngine.GetInstance().PurchaseCorns("45000C");
		    GoogleIAB.consumeProduct("js3_45000coins");
		}
		if(purchase.productId.Equals("js3_99999coins")) {
            GameEngine.GetInstance().PurchaseCorns("99999C");
		    GoogleIAB.consumeProduct("js3_99999coins");
		}
		if(purchase.productId.Equals("js3_2min")) {
            GameEngine.GetInstance().PurchaseCorns("2MIN");
		    GoogleIAB.consumeProduct("js3_2min");
		}
		if(purchase.productId.Equals("js3_5min")) {
            GameEngine.GetInstance().PurchaseCorns("5MIN");
		    GoogleIAB.consumeProduct("js3_5min");
		}
		if(purchase.productId.Equals("js3_removead")) {
            GameEngine.GetInstance().PurchaseCorns("REMOVEAD");
		    GoogleIAB.consumeProduct("js3_removead");
		}
		if(purchase.productId.Equals("js3_fullpack")) {
            GameEngine.GetInstance().PurchaseCorns("FULL");
		    GoogleIAB.consumeProduct("js3_fullpack");
		}
	}


	/// <summary>
	/// Every failure reaches the game as the same FAIL code; the error text only goes to the log.
	/// </summary>
	void purchaseFailedEvent( string error )
	{
		Debug.Log( GetType() + "purchaseFailedEvent: " + error );
        GameEngine.GetInstance().PurchaseCorns("FAIL");
	}


	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( GetType() + "consumePurchaseSucceededEvent: " + purchase );
	}

	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( GetType() + "consumePurchaseFailedEvent: " + error );
	}
}
