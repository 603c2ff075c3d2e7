/*
 * Starts in-app purchases for a fixed set of product ids through the GoogleIAB plugin, behind a
 * single instance that is created on first use. Each Buy method first consumes and then requests a
 * purchase of the same id. The outcome is not returned here; it is delivered later to the
 * GoogleIABManager event handlers. The link, query and network methods return fixed values.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class IAPConnection
{
    private const int IAP_CONNECTION_TIME_OUT = 60;

    private bool _purchasing;

    [DllImport("__Internal")]
    private static extern bool CanPurchase();

    [DllImport("__Internal")]
    private static extern void Buy2000C();

    [DllImport("__Internal")]
    private static extern void Buy5000C();

    [DllImport("__Internal")]
    private static extern void Buy12000C();

    [DllImport("__Internal")]
    private static extern void Buy21000C();

    [DllImport("__Internal")]
    private static extern void Buy32000C();

    [DllImport("__Internal")]
    private static extern void Buy45000C();

    [DllImport("__Internal")]
    private static extern void Buy99999C();

    [DllImport("__Internal")]
    private static extern void Buy2Min();

    [DllImport("__Internal")]
    private static extern void Buy5Min();

    [DllImport("__Internal")]
    private static extern void BuyRemoveAD();

    [DllImport("__Internal")]
    private static extern void BuyFullPack();

    [DllImport("__Internal")]
    private static extern void RestorePurchase();

    [DllImport("__Internal")]
    private static extern string GetFacebookURL();

    [DllImport("__Internal")]
    private static extern string GetFacebookSourceApp();

    static private IAPConnection _instance = null;

    private IAPConnection()
    {		
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    static public IAPConnection GetInstance()
    {
        if (_instance == null)
        {			
            _instance = new IAPConnection();
        }
        return _instance;
    }

    public string GetFURL()
    {
        return string.Empty;
    }

    public string GetFSourceApp()
    {
        return string.Empty;
    }

    public void ReadProductInfo()
    {
    }

    public bool NetworkActive()
    {
        return true;
    }

    /// <summary>
    /// Consuming the id before buying clears any earlier purchase of it that is still owned,
    /// because the billing service will not sell an owned item again until it has been consumed.
    /// Every Buy method below uses the same pair of calls for its own id, including the ad-removal
    /// and full-pack ids.
    /// </summary>
    public void Buy2000Corns()
    {
        GoogleIAB.consumeProduct("js3_2000coins");
        // purchaseProduct only opens the purchase flow; coins are granted in the
        // purchase-succeeded handler, not here.
        GoogleIAB.purchaseProduct("js3_2000coins");
    }

    public void Buy5000Corns()
    {
        GoogleIAB.consumeProduct("js3_5000coins");
        GoogleIAB.purchaseProduct("js3_5000coins");
    }

    public void Buy12000Corns()
    {
        GoogleIAB.consumeProduct("js3_12000coins");
        GoogleIAB.purchaseProduct("js3_12000coins");
    }

    public void Buy21000Corns()
    {
        GoogleIAB.consumeProduct("js3_21000coins");
        GoogleIAB.purchaseProduct("js3_21000coins");
    }

    public void Buy32000Corns()
    {
        GoogleIAB.consumeProduct("js3_32000coins");
        GoogleIAB.purchaseProduct("js3_32000coins");
    }

    public void Buy45000Corns()
    {
        GoogleIAB.consumeProduct("js3_45000coins");
        GoogleIAB.purchaseProduct("js3_45000coins");
    }

    public void Buy99999Corns()
    {
        GoogleIAB.consumeProduct("js3_99999coins");
        GoogleIAB.purchaseProduct("js3_99999coins");
    }

    public void Buy2Minutes()
    {
        GoogleIAB.consumeProduct("js3_2min");
        GoogleIAB.purchaseProduct("js3_2min");
    }

    public void Buy5Minutes()
    {
        GoogleIAB.consumeProduct("js3_5min");
        GoogleIAB.purchaseProduct("js3_5min");
    }

    public void BuyDisableAD()
    {
        GoogleIAB.consumeProduct("js3_removead");
        GoogleIAB.purchaseProduct("js3_removead");
    }

    public void BuyFPackage()
    {
        GoogleIAB.consumeProduct("js3_fullpack");
        GoogleIAB.purchaseProduct("js3_fullpack");
    }

    public void RestorePurchaseEx()
    {
    }
	
    /// <summary>
    /// Only stored and read here; nothing in this class sets it around a purchase.
    /// </summary>
    public bool Purchasing
    {
        set { _purchasing = value; }
        get { return _purchasing; }
    }
}
