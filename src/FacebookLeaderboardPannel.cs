/*
 * Runs the Facebook side of the game from one panel: login, loading the player's profile and up to
 * 100 friends, and building friend leaderboards and map icons from the scores ParseConnection
 * holds. Start calls FB.Init, and its SetInit callback marks the panel ready; until then
 * ShowWindow does nothing. A session continues through the /me query, APICallback and
 * NotifyFriendsLoaded, which starts ParseConnection's score fetch, and NotifyScoresLoaded turns a
 * score result into boards. Invites, shares and life gifts go out as app requests or feed posts,
 * and their callbacks pay coins or lives, with 24-hour windows kept in PlayerPrefs. Incoming app
 * requests are queued and shown one per call.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One instance registers itself in Start, and other code reaches it through GetInstance.
/// </summary>
public class FacebookLeaderboardPannel : MonoBehaviour 
{
    /// <summary>
    /// Local y positions the panel tweens between: Start and HideWindow use HIDE_POS_Y, ShowWindow
    /// uses SHOW_POS_Y, and x and z are kept as they are.
    /// </summary>
    private const int HIDE_POS_Y = -800;
    private const int SHOW_POS_Y = -400;
	/// <summary>
	/// Caps the friends fetched by the /me query and the recipients of each app request, and also
	/// sets the coins paid per invited friend in InviteCallback.
	/// </summary>
	private const int FRIENDS_LIMIT = 100;
	/// <summary>
	/// View ids accepted by ShowView; each brings one sub-panel to the front, and the two board
	/// views also bring the invite button forward.
	/// </summary>
	private const int VIEW_LOGIN = 1;
	private const int VIEW_LOADING = 2;
	private const int VIEW_HIGHEST_STAGE = 3;
	private const int VIEW_STAGE_SCORE = 4;
	private const int VIEW_STAGE_SHARE = 5;
	/// <summary>
	/// PlayerPrefs key for the raw /me JSON, which RetrieveFriendsRecord parses again when the live
	/// friends fetch fails.
	/// </summary>
	private const string FACEBOOK_FRIENDS_RECORD = "FacebookFriendsRecord";

	public const string GAME_NAME_ON_FACEBOOK = "Jewel Scroll 3";
	private const string FACEBOOK_TOKEN_RECORD = "FacebookTokenRecord";
	/// <summary>
	/// PlayerPrefs keys for the times of the last rewarded invite and share, stored as DateTime
	/// text and read back in Start.
	/// </summary>
	private const string LAST_INVITE_TIME_RECORD = "LastInviteTimeRecord";
	private const string LAST_SHARE_TIME_RECORD = "LastShareTimeRecord";

    /// <summary>
    /// Z given to the sub-panel ShowView brings forward and to score-board rows; hidden sub-panels
    /// sit at z 1.
    /// </summary>
    private const int FB_VIEW_Z_ORDER = -5;

	/// <summary>
	/// Incoming app requests whose application id differs from this value are dropped in
	/// CheckPendingAppRequest.
	/// </summary>
	private const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

	/// <summary>
	/// Set in Start, so GetInstance returns null until this component has started.
	/// </summary>
	private static FacebookLeaderboardPannel _instance;
	
	public GameObject facebookFriendsPlayerIconObj;
	public GameObject facebookFriendIconPrefab;
	public GameObject facebookLoginObj;
	public GameObject facebookLoadingObj;
	public UILabel loadingText;
	
	public GameObject facebookStageLeaderboardObj;
	public UIGrid facebookStageLeaderboardUIGrid;
    public UIDraggablePanel fStageDraggablePanel;

	public GameObject facebookStageScoreLeaderboardObj;
	public UIGrid facebookStageScoreUIGrid;
    public UIDraggablePanel fStageScoreDraggablePanel;

	public GameObject inviteRewardObj;
	public UILabel inviteRewardButtonLabel;
	public UISprite inviteRewardButton;
	public InviteRewardButton inviteRewardButtonScript;
	/// <summary>
	/// Set by the first SetInit call; ShowWindow does nothing while it is false, and it keeps
	/// SetInit from running its setup twice.
	/// </summary>
	private bool _inited;

	public GameObject shareObj;
	public UILabel shareTitleLabel;
	public UILabel shareRewardLabel;
	public UISprite shareCoinsSprite;

	public GameObject friendScorePrefab;
    public GameObject friendNoScorePrefab;
	
	private bool _pendingStageLeaderboard = false;

    /// <summary>
    /// profile and friends are replaced as a whole each time a /me response or the cached record is
    /// parsed; friends entries are dictionaries read by "id" and "first_name".
    /// </summary>
    private Dictionary<string, string> profile;
	private List<object> friends;

	private int _currentView = VIEW_LOGIN; 
	
	/// <summary>
	/// Only a reward payout moves these forward, so sending an invite or share without a reward
	/// leaves the 24-hour window where it was.
	/// </summary>
	private DateTime _lastInviteTime;
	private DateTime _lastShareTime;
	
	/// <summary>
	/// Copies of the invite button state, refreshed each frame by Update and exposed through
	/// InviteEnabel and InviteLabelText.
	/// </summary>
	private bool _inviteEnable = false;
	private string _inviteLabelText = string.Empty;

	/// <summary>
	/// Request ids parsed by CheckURI; null until it finds any, and RemoveRequestId blanks handled
	/// entries rather than shrinking the array.
	/// </summary>
	string[] urlRequestIds = null;
	string[] requestIDsToBeDeleted	= null;

	/// <summary>
	/// Queue of pending app-request dictionaries with its head at index 0; APICallback refills it
	/// and CheckPendingAppRequest consumes it.
	/// </summary>
	private ArrayList gRequestItems;

    /// <summary>
    /// Seconds used by both the show and the hide tween.
    /// </summary>
    private float tweenTime = 1f;
	
    public FacebookLeaderboardPannel()
	{
	}
	
	public static FacebookLeaderboardPannel GetInstance()
	{
		return _instance;
	}
    
	public bool InviteEnabel
	{
		get{ return _inviteEnable;}
	}
	
	public string InviteLabelText
	{
		get{ return _inviteLabelText;}
	}

    /// <summary>
    /// Runs every frame: enables the invite button once 24 hours have passed since the last
    /// rewarded invite and otherwise shows the time left, then sets the share hint the same way.
    /// </summary>
    void Update()
    {
        DateTime dTimeNow = DateTime.Now;
		
		// With the Start default of 1 January 2000 this holds on first run, so invites are open at
		// once.
		if(dTimeNow.Subtract(_lastInviteTime).TotalHours >= 24)
        {
            inviteRewardButtonScript.SetEnable(true);
			inviteRewardButtonLabel.text = "Invite";
			_inviteEnable = true;
			_inviteLabelText = "Invite";
        } 
        else
        {
            inviteRewardButtonScript.SetEnable(false);

			_inviteEnable = false;
			// Hours, minutes and seconds since the last invite drive a countdown to the 24-hour
			// mark. For example, 1h30m15s elapsed gives 1, 90 and 5415, so h=22, m=29, s=44 and
			// the label shows "22:29:44".
			int hours = (int)(dTimeNow.Subtract( _lastInviteTime ).TotalHours);
			int minutes = (int)(dTimeNow.Subtract( _lastInviteTime ).TotalMinutes); 
			int seconds = (int)(dTimeNow.Subtract( _lastInviteTime ).TotalSeconds); 
				
			int h = 23 - hours % 24;
			int m = 59 - minutes % 60;
			int s = 59 - seconds % 60;
			inviteRewardButtonLabel.text = h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
			_inviteLabelText = inviteRewardButtonLabel.text;
		}
		
		// The coin sprite and reward label are only visible while a share would still be paid.
		if(FacebookShareShouldReward() == true)
		{
			shareRewardLabel.alpha = 1;
			shareCoinsSprite.alpha = 1;
			shareTitleLabel.text = "Share to your facebook to get free coins.";
		}
		else 
		{
			shareRewardLabel.alpha = 0;
			shareCoinsSprite.alpha = 0;
			shareTitleLabel.text = "Share to your facebook.";
		}
    }

    /// <summary>
    /// Button hook: plays the click sound and starts the invite flow, which sends a logged-out
    /// player to login first.
    /// </summary>
    public void NotifyInviteRewardButtonClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        GetInstance().InviteFriendsNonPlay();
    }

	
	/// <summary>
	///   Facebook Token
	/// <summary>
	private void SaveFacebookToken(string t)
	{
		// Writes FB.AccessToken to PlayerPrefs only when logged in with a non-empty token, so a
		// logged-out state never blanks a saved token.
		if( !FB.IsLoggedIn )
		{
			return;
		}

		if(FB.AccessToken.Equals(string.Empty))
		{
			return;
		}

		PlayerPrefs.SetString(FACEBOOK_TOKEN_RECORD, FB.AccessToken);
    	PlayerPrefs.Save();
	}

	/// <summary>
	/// Prefers the live token; falls back to the saved record, and gives an empty string if neither
	/// exists.
	/// </summary>
	private string RetrieveFacebookToken()
	{
		if( FB.IsLoggedIn && !FB.AccessToken.Equals(string.Empty) )
		{
			return FB.AccessToken;
		}

		return PlayerPrefs.GetString(FACEBOOK_TOKEN_RECORD, string.Empty);
	}
	
	
	/// <summary>
	///  Save Friends Record
	//  This record includes the Facebook friends info
	// </summary>
	private void SaveFriendsRecord(string txt)
	{
		PlayerPrefs.SetString(FACEBOOK_FRIENDS_RECORD, txt);
    	PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Rebuilds profile and friends from the cached /me JSON and restarts the friends-loaded flow;
	/// with no record it changes nothing and notifies nothing. The record must hold first_name, or
	/// the profile lookup throws.
	/// </summary>
	private void RetrieveFriendsRecord()
	{
		string jsonTxt = PlayerPrefs.GetString(FACEBOOK_FRIENDS_RECORD, string.Empty);
		
		if( jsonTxt.Equals( string.Empty) )
		{
			return;
		}
		
		profile = FBUtil.DeserializeJSONProfile( jsonTxt );
		FacebookPlayer.GetInstance().SetPlayerName( profile["first_name"] );
	
		friends = FBUtil.DeserializeJSONFriends( jsonTxt );
		
		NotifyFriendsLoaded();
	}


    /// <summary>
    /// The instance is registered first, then FB.Init starts with SetInit as its ready callback;
    /// the panel starts at HIDE_POS_Y with the login view in front.
    /// </summary>
    void Start ()
	{
		Debug.Log( "FacebookLeaderboardPannel  Start  enter!!!!!!!!!!!!!!!" );

        _instance = this;
		
		FB.Init(SetInit, OnHideUnity, null);
		_inited = false;

		
        this.transform.localPosition = new Vector3( this.transform.localPosition.x, HIDE_POS_Y, this.transform.localPosition.z);

		profile = new Dictionary<string, string>();
		friends = new List<object>();

		ShowView(VIEW_LOGIN);
		
		string lastInviteRecord = PlayerPrefs.GetString(LAST_INVITE_TIME_RECORD, string.Empty);
		if(lastInviteRecord.Equals( string.Empty))
		{
			// A date far in the past makes both 24-hour checks pass until a real invite or share
			// is rewarded.
			_lastInviteTime = new DateTime(2000, 1, 1);
		}else if(!DateTime.TryParse(lastInviteRecord, out _lastInviteTime))
		{
			// Text written under another locale reads as no record.
			_lastInviteTime = new DateTime(2000, 1, 1);
		}

		lastInviteRecord = PlayerPrefs.GetString(LAST_SHARE_TIME_RECORD, string.Empty);
		if(lastInviteRecord.Equals( string.Empty))
		{
			_lastShareTime = new DateTime(2000, 1, 1);
		}else if(!DateTime.TryParse(lastInviteRecord, out _lastShareTime))
		{
			_lastShareTime = new DateTime(2000, 1, 1);
		}
		
		// An empty queue lets CheckPendingAppRequest read Count before any requests have been
		// fetched.
		gRequestItems = new ArrayList();
	}

	
	private void Callback(FBResult result)
	{
	}
	
	
	// We need to get app request to find ids
	public void CheckURI()
	{	
     	// Decodes the listed percent escapes only, then splits the ids between "request_ids=" and
     	// "&ref=" on commas into urlRequestIds.
     	Debug.Log( "CheckURI   enter" );
		string url = string.Empty;
		string encoded = string.Empty;
		// For example "request_ids=12,34&ref=x" gives found 0 and refIndex 17, so Substring(12, 5)
		// yields "12,34" and urlRequestIds becomes ["12","34"].
		url = encoded;
		url = url.Replace("%20", " ");
		url = url.Replace("%22", "\"");
		url = url.Replace("%23", "#");
		url = url.Replace("%25", "%");
		url = url.Replace("%26", "&");
		url = url.Replace("%28", "(");
		url = url.Replace("%29", ")");
		url = url.Replace("%2B", "+");
		url = url.Replace("%2C", ",");
		url = url.Replace("%2F", "/");
		url = url.Replace("%3A", ":");
		url = url.Replace("%3B", ";");
		url = url.Replace("%3C", "<");
		url = url.Replace("%3D", "=");
		url = url.Replace("%3E", ">");
		url = url.Replace("%3F", "?");
		url = url.Replace("%40", "@");
		url = url.Replace("%5C", "\\");
		url = url.Replace("%7C", "|");

		Debug.Log( "URL = " + url );
		
		string requestIdsText;
		int found = url.IndexOf( "request_ids=" );
		int refIndex = url.IndexOf( "&ref=" );
		Debug.Log( "index request_ids = " + found + ", ref index=" + refIndex );
		// refIndex must lie past the end of "request_ids=" so the substring length is at least
		// one; otherwise urlRequestIds keeps its previous value.
		if( found >= 0 && refIndex >= 0 && refIndex > (found+12) )
		{
			requestIdsText = url.Substring( found+12, refIndex-found-12);
			Debug.Log( "request id string=" + requestIdsText );
			urlRequestIds = requestIdsText.Split( new char[]{','} );
			for( int i=0; i<urlRequestIds.Length; i++)
			{
				Debug.Log( "Request id[" + i + "]=" + urlRequestIds[i] );
			}
		}
		
     	Debug.Log( "CheckURI   leave" );
		
	}
	
	/// <summary>
	/// Handles the fetch of a single request: null or failed results are logged and ignored, and
	/// otherwise the JSON text goes to ParseAppRequestResult.
	/// </summary>
	private void RetrieveAppRequestCallback(FBResult result)
	{
     	Debug.Log( "RetrieveAppRequestCallback  enter" );
		if(null == result)
		{
     		Debug.Log( "RetrieveAppRequestCallback  result is null" );	
			return;
		}
		
     	Debug.Log( "RetrieveAppRequestCallback  result.text=" + result.Text );
		if( result.Error != null )
		{
     		Debug.Log( "RetrieveAppRequestCallback  error occured" );	
			return;
		}
		ParseAppRequestResult( result.Text );
	}
	
	
	/// <summary>
	/// Takes requests off the head of gRequestItems until it finds one it recognises. That one is
	/// shown, blanked from urlRequestIds, removed from the queue and deleted on Facebook, and the
	/// method returns. So each call shows at most one popup, and requests for other apps or with
	/// unknown data are discarded on the way.
	/// </summary>
	public void CheckPendingAppRequest()
	{
     	Debug.Log( "CheckPendingAppRequest  enter  requestItems count=" + gRequestItems.Count );

		if( gRequestItems.Count <= 0)
		{
			return ;
		}
		
		while( gRequestItems.Count > 0 )
		{
     		Debug.Log( "CheckPendingAppRequest  LOOP  requestItems count=" + gRequestItems.Count );
			Dictionary<string,object> _request = gRequestItems[0] as Dictionary<string,object>;
		
			Dictionary<string,object> _application = _request["application"] as Dictionary<string,object>;
		
			// Requests for another app are removed, not kept for a later call.
			if( !_application["id"].Equals( FB_APP_ID ) )
			{
				gRequestItems.RemoveAt( 0 );
				continue;
			}
		
     		Debug.Log( "PQPQPQPQPQ   application id=" + _application["id"] );

     		Debug.Log( "PQPQPQPQPQ   request id="+ _request["id"] );

			// The data prefix picks the case: FriendLifeRequest shows the message with 1,
			// ConfirmFriendLifeRequest shows it with 2 and adds a life, and FriendInviteRequest is
			// only cleared. "ConfirmFriendLifeRequest" does not start with "FriendLifeRequest", so
			// the checks never overlap.
			if( _request.ContainsKey("data") && ((string)_request["data"]).StartsWith("FriendLifeRequest") )
			{
			
				Dictionary<string,object> _from = _request["from"] as Dictionary<string,object>;
     			Debug.Log( "PQPQPQPQPQ   request from id="+ _from["id"] );
				
				// Pop up a window to show app request message
				//
				MessageWindow.GetInstance().ShowFriendAppRequest( _from["id"].ToString(), 
				                                                 _from["name"].ToString(), 
				                                                  _request["message"].ToString(),
												                  1);
				
				// remove request data
				RemoveRequestId( _request["id"].ToString() );
				gRequestItems.RemoveAt( 0 );
				// The DELETE runs in the background and DeleteAppRequestCallback ignores its
				// result, so a failed delete is not retried here.
				RemoveAppRequestById( _request["id"].ToString() );	
				return;
			}
			else if( _request.ContainsKey("data") && ((string)_request["data"]).StartsWith("ConfirmFriendLifeRequest") )
			{
				
				Dictionary<string,object> _from = _request["from"] as Dictionary<string,object>;
     			Debug.Log( "PQPQPQPQPQ   request from id="+ _from["id"] );
				
				// Pop up a window to show app request message
				//
				MessageWindow.GetInstance().ShowFriendAppRequest( _from["id"].ToString(), 
				                                                 _from["name"].ToString(), 
				                                                  _from["name"].ToString() + " gives you a life! " + _request["message"].ToString(),
												                  2);
				
				// remove request data
				RemoveRequestId( _request["id"].ToString());
				
				// This is reply result
				// Then I can get a life
				LifeManager.GetInstance().AddLife();
				
				gRequestItems.RemoveAt(0);
				RemoveAppRequestById( _request["id"].ToString() );	
				return;
			}
			else if( _request.ContainsKey("data") && ((string)_request["data"]).StartsWith("FriendInviteRequest") )
			{
				// remove request data
				RemoveRequestId( _request["id"].ToString() );
				gRequestItems.RemoveAt( 0 );
				RemoveAppRequestById( _request["id"].ToString() );	
				return;
			}
			else
			{
				// Requests with no data field or an unknown prefix are dropped, and the loop goes
				// on to the next one.
				gRequestItems.RemoveAt( 0 );
			}
		}
	}
	
	/// <summary>
	/// Deletes the request on Facebook with a DELETE on its id; nothing is sent while logged out.
	/// </summary>
	private void RemoveAppRequestById(string id)
	{
		if(!FB.IsLoggedIn)
		{
			return;
		}
		
		FB.API( "/" + id, Facebook.HttpMethod.DELETE, DeleteAppRequestCallback );
	}
	
	private void DeleteAppRequestCallback(FBResult response)
	{
	}
	
	/// <summary>
	/// Linear scan of urlRequestIds for an exact match; expects CheckURI to have filled the array
	/// first.
	/// </summary>
	private bool RequestsContainsId( string ffid )
	{
		for( int i=0; i<urlRequestIds.Length; i++)
		{
			if( urlRequestIds[i].Equals( ffid ))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Blanks every entry equal to the id instead of resizing, so the other indexes stay put; with
	/// no parsed ids it does nothing.
	/// </summary>
	private void RemoveRequestId( string ffid )
	{
		if( urlRequestIds == null )
		{
			return;
		}

		for( int i=0; i<urlRequestIds.Length; i++)
		{
			if( urlRequestIds[i].Equals( ffid ))
			{
				urlRequestIds[i] = string.Empty;
			}
		}
	}
	
	
	/// <summary>
	/// Same dispatch as CheckPendingAppRequest, for one request's JSON. It requires from.id, an
	/// application object with an id, then both data and message, and then matches the data prefix.
	/// Any missing piece logs and returns without a popup, and an unknown prefix falls through to
	/// the final log.
	/// </summary>
	public void ParseAppRequestResult( string txt )
	{
     	Debug.Log( "ParseAppRequestResult  enter txt=" + txt );
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(txt) as Dictionary<string,object>;

		string fromId;
		string fromName;
		
		if( result.ContainsKey("from") )
		{
			Dictionary<string,object> _from = result["from"] as Dictionary<string,object>;
			if( _from.ContainsKey( "id" ) )
			{
				fromId = _from[ "id" ].ToString();
				// name is read whenever id exists, so the from object must carry both.
				fromName = _from[ "name" ].ToString();
     			Debug.Log( "ParseAppRequestResult  found a request item" );
			}
			else
			{
     			Debug.Log( "ParseAppRequestResult  no from id 1" );	
				return;
			}
		}
		else
		{
     		Debug.Log( "ParseAppRequestResult  no from id 2" );	
			return;
		}
		
		if( result.ContainsKey("application") )
		{
			Dictionary<string,object> _application = result["application"] as Dictionary<string,object>;
			if( _application.ContainsKey( "id" ) )
			{
     			Debug.Log( "ParseAppRequestResult  found a application id" );
			}
			else
			{
     			Debug.Log( "ParseAppRequestResult  no application id 1" );	
				return;
			}
		}
		else
		{
     		Debug.Log( "ParseAppRequestResult  no application id 2" );	
			return;
		}
		
		if( result.ContainsKey("data") && result.ContainsKey("message") )
		{
			if( ((string)result["data"]).StartsWith("FriendLifeRequest") )
			{
     			Debug.Log( "ParseAppRequestResult   friend life request" );	

				// Pop up a window to show app request message
				//
				MessageWindow.GetInstance().ShowFriendAppRequest( fromId, fromName, result["message"].ToString(), 1);
				
				RemoveAppRequestById( result["id"].ToString() );	
				return;
			}
			else if( ((string)result["data"]).StartsWith("ConfirmFriendLifeRequest") )
			{
     			Debug.Log( "ParseAppRequestResult   friend life request back" );	

				// Pop up a window to show app request message
				//
				MessageWindow.GetInstance().ShowFriendAppRequest( fromId, fromName, "I have gave you a life! " + result["message"].ToString(), 2);
				
				RemoveAppRequestById( result["id"].ToString() );	
				
				// This is reply result
				// Then I can get a life
				LifeManager.GetInstance().AddLife();
				return;
			}
			else if( ((string)result["data"]).StartsWith("FriendInviteRequest") )
			{
     			Debug.Log( "ParseAppRequestResult   friend life request back" );	

				RemoveAppRequestById( result["id"].ToString() );	
				return;
			}
		}
		else
		{
     		Debug.Log( "ParseAppRequestResult  no data or message" );	
			return;
		}
		
     	Debug.Log( "ParseAppRequestResult  leave" );
	}
	
	
	/// <summary>
	/// A "to" key in the response means the request was sent, so the sender's own life is spent; a
	/// cancelled dialog costs nothing.
	/// </summary>
	private void GiveFriendLifeCallback( FBResult response)
	{
     	Debug.Log( "GiveFriendLifeCallback  enter  response=" + response.Text );
		
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(response.Text) as Dictionary<string,object>;

		if(result.ContainsKey("to"))
        {
     		Debug.Log( "GiveFriendLifeCallback succeed   minors a life" );
			LifeManager.GetInstance().UseLife();
        }  
		else 
		{
     		Debug.Log( "GiveFriendLifeCallback canceled" );
		}
	}
	
	
	/// <summary>
	/// Sends one friend a ConfirmFriendLifeRequest tagged with this player's id.
	/// GiveFriendLifeCallback takes a life from the sender, and the ConfirmFriendLifeRequest
	/// branches add one when the receiver's requests are read.
	/// </summary>
	public void GiveFriendLife(string fid)
	{
     	Debug.Log( "GiveFriendLife  enter  fid=" + fid );
		
		string[] fids = new string[1];
		fids[0] = fid;
		
		FB.AppRequest("Have fun and play with me !",
				fids, 
				"",
				null,
				null,
				"ConfirmFriendLifeRequest:" + FB.UserId,
				FacebookPlayer.GetInstance().PlayerName + "Give you a life!!",
				GiveFriendLifeCallback);
	}
	
	public void TestTest( string text )
	{
	}
	
	/// <summary>
	/// Pays only if the dialog returned recipients and 24 hours have passed since the last paid
	/// invite. An invite sent inside the window still goes out, but nothing is paid or recorded.
	/// </summary>
	public void InviteCallback( FBResult response)
	{
     	Debug.Log( "InviteCallback  enter  text=" + response.Text );
		
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(response.Text) as Dictionary<string,object>;

		if(result.ContainsKey("to"))
        {
			List<object> toList = result["to"] as List<object>;
			
     		Debug.Log( "InviteCallback friends number=" + toList.Count );
			DateTime dTimeNow = DateTime.Now ;
			if(dTimeNow.Subtract( _lastInviteTime ).TotalHours >= 24)
        	{
				_lastInviteTime = dTimeNow;
				// Stored with DateTime.ToString, which Start reads back with DateTime.TryParse. Both
				// use the current culture; after a change of locale the record reads as none.
				PlayerPrefs.SetString(LAST_INVITE_TIME_RECORD, _lastInviteTime.ToString());
    			PlayerPrefs.Save();
				
				// FRIENDS_LIMIT coins per recipient, capped at 1000: 3 friends give 300 coins, and
				// 12 friends give 1200, which is cut to 1000.
				int corns = toList.Count * FRIENDS_LIMIT;
				if(corns > 1000)
				{
					corns = 1000;
				}
				UserManager.GetInstance().AddCorns( corns );
				
				Umeng.GA.Bonus( corns, Umeng.GA.BonusSource.Source2);
				
				MessageWindow.GetInstance().ShowWarning( "Invitation sent. Reward " + corns + " coins! Have fun!");
        	}
        }  
		else 
		{
     		Debug.Log( "InviteCallback canceled" );
		}
	}

	private void LogCallback(FBResult response)
	{
     	Debug.Log( "LogCallback" + response.Text );
	}


   // Invite friends who don't play
   //
	public void InviteFriendsNonPlay()
	{
		// A logged-out player is sent to login instead, and the invite is not queued for after
		// login.
		if(!FB.IsLoggedIn)
		{
			NotifyLoginButtonClicked();
			return;
		}
		
		// app_non_users limits the selector to friends who do not use the app; up to FRIENDS_LIMIT
		// can be picked, and the data tag lets receivers treat it as an invite.
		FB.AppRequest("I am playing Jewel Scroll 3. It is awesome! Try it and play with me!",
			null, 	"app_non_users", null, FRIENDS_LIMIT, "FriendInviteRequest:" + FB.UserId,
			"Select friends for Jewel Scroll 3",
			InviteCallback);
	}
	

	// Set init brings up the login button
	private void SetInit()
    {
     	// Called by FB.Init when the SDK is ready; the guard keeps later calls from repeating the
     	// setup.
     	Debug.Log( " FacebookLeaderboardPannel SetInit   enter!!!!!!!!!!!!!!!" );
		
		if(_inited)
			return;
        _inited = true;
	
		// For some UIManager view numbers the panel slides in without building a board; a true
		// second argument makes ShowWindow skip construction, so the first argument has no effect
		// here.
		if(UIManager.GetInstance().CurrentView() == 8)
		{
			ShowWindow( false, true);
		}
		else if(UIManager.GetInstance().CurrentView() == 1)
		{
			if(MainView.GetInstance().IsStageViewShow() == true)
			{
				ShowWindow( false, true );
			}
		}
		else if(UIManager.GetInstance().CurrentView() == 13)
		{
			ShowWindow(true, true);
		}


		 // An existing session skips the login dialog. Scores are synced, the friend query is sent
		 // and the picture fetched if the player has none. An empty token goes straight to
		 // NotifyFriendsLoaded, which with no friends only shows a message.
		 if(FB.IsLoggedIn)
       	{
     		Debug.Log( " FacebookLeaderboardPannel SetInit   IsLoggedIn" );
			_pendingStageLeaderboard = true;
			
			ShowView( VIEW_LOADING );
			loadingText.text = "Loading your friends...";
			
			// upload all my scores to server
			ParseConnection.GetInstance().UpdateMyScoresToLocal();
			
			// Check if my facebook id exist in Parse Cloud
			ParseConnection.GetInstance().CheckIfFBIDExistAtParseCloud();
			
			if(!FB.AccessToken.Equals(string.Empty))
			{
    			GetFriendsList();
			
				if(FacebookPlayer.GetInstance().HavePlayerTexture() == false)
				{
    			    StartCoroutine("GetProfilePicture"); 
				}
			}
			else
			{
				NotifyFriendsLoaded();
			}
			
			// parse request string
			CheckURI();
        }
	}

	public void NotifyStageFinished(int stage)
	{
		if(!FB.IsLoggedIn)
		{
			return;
		}	
		// The new score goes up (at most once in ten minutes) and into the player's own row.
		ParseConnection.GetInstance().UpdateLocalScoreToServer();
		ParseConnection.GetInstance().UpdateMyScoresToLocal();
	}

	/// <summary>
	/// The ask result is only logged; lives only move when the replies are read as app requests.
	/// </summary>
	private void AskLifeCallBack(FBResult response)
	{
     	Debug.Log( "AskLifeCallBack enter  result=" + response.Text );
	}


	/// <summary>
	/// Starts login first when logged out; the data tag routes the request to the FriendLifeRequest
	/// branches on the receiving side.
	/// </summary>
	public void NotifyAskFruitForLifeButtonClicked()
	{
		if(!FB.IsLoggedIn)
		{
			NotifyLoginButtonClicked();
			return;
		}	
		
     	Debug.Log( "NotifyAskFruitForLifeButtonClicked  enter" );

		FB.AppRequest("Help! I need a life!",
			null, 	"app_non_users", null, FRIENDS_LIMIT, "FriendLifeRequest:" + FB.UserId,
			"Give me a life!",
			AskLifeCallBack);

	}
	
	private void FeedStageFinishCallback(FBResult response)
	{
	}

    /// <summary>
    /// 在世界地圖上顯示 Facebook 朋友icon
    /// </summary>
    public void DisplayFacebookFriendsOnMap()
    {
        // Clears the old friend icons before drawing the new set from the current score order.
        GameObject go;

    	// Destroy takes effect at the end of the frame, so DetachChildren is needed to empty the
    	// container at once before new icons are added.
    	for(int i=0; i<facebookFriendsPlayerIconObj.transform.childCount; i++)
    	{
        	go = facebookFriendsPlayerIconObj.transform.GetChild( i ).gameObject;
        	Destroy( go );
    	}
    	facebookFriendsPlayerIconObj.transform.DetachChildren();
		
		int rank = 1;
		string friendId = "DeID";
		string friendName = "DeName";
		int stage = 1;
		
		// With no friends loaded the old icons are cleared and none are drawn.
		if(friends.Count <= 0)
		{
			return;
		}
		
		// Icons follow ParseConnection's current score order; the player's own id and friends with
		// no stage above zero get no icon, and each icon sits 82 units below its stage's map
		// position at z -1.
		for( int i = 0; i< ParseConnection.GetInstance().GetFacebookFriendsScoreCount(); i++)
		{
			// find next score			
			friendId = ParseConnection.GetInstance().GetFacebookIdByIndex( i );

			if( friendId.Equals( FB.UserId ))
			{
				continue;
			}
			
			friendName = GetFriendNameByFacebookId(friendId);
			
			stage = ParseConnection.GetInstance().GetHighestStage(friendId);
			if(stage <= 0)
			{
				continue;
			}
			
			go = Instantiate(facebookFriendIconPrefab) as GameObject;
			go.transform.parent = facebookFriendsPlayerIconObj.transform;
			go.transform.localScale = new Vector3(1, 1, 1);
			
			Vector3 posOfStage = MapPanel.GetInstance().GetStagePosition( stage );
			go.transform.localPosition = new Vector3( posOfStage.x, posOfStage.y - 82, -1f);
			
			UILabel lb = go.transform.FindChild("PlayerName-Label").GetComponent(typeof(UILabel)) as UILabel;
			lb.text = friendName.ToString();

			FriendIconItemScript fis = go.GetComponent(typeof(FriendIconItemScript)) as FriendIconItemScript;
			fis.FacebookId = friendId;
		}
    }	

    /// <summary>
    /// Builds the highest-stage board and the map icons when scores loaded, or from scores already
    /// held if loading failed; only with no scores at all does it show the failure text.
    /// </summary>
    public void NotifyScoresLoaded( bool succees )
	{
     	Debug.Log( "|||||||||||||||||||||||NotifyScoresLoaded  enter" );
		
		if( succees )
		{
			GetInstance().ConstructStageLeaderBoard();
     		DisplayFacebookFriendsOnMap();
		}
		else
		{
			if(ParseConnection.GetInstance().HaveScores())
			{
				// Cash? Can we use local score?
				GetInstance().ConstructStageLeaderBoard();
     			DisplayFacebookFriendsOnMap();
			}
			else
			{
				loadingText.text = "Reading score failed...";
			}
		}
	}

    /// <summary>
    /// Passed to FB.Init as its hide-Unity callback; it does nothing.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
    }
	
	/// <summary>
	/// True once 24 hours have passed since the last rewarded share; Update uses it for the hint
	/// and FacebookShareCallback uses it for the payout.
	/// </summary>
	private bool FacebookShareShouldReward()
	{
		
		DateTime dTimeNow = DateTime.Now ;
		if(dTimeNow.Subtract( _lastShareTime ).TotalHours >= 24)
    	{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A post id in the response means the post went through. 500 coins are paid and the share time
	/// stored only inside the reward window, so a second share within 24 hours pays nothing.
	/// </summary>
	private void FacebookShareCallback( FBResult response )
	{
     	Debug.Log( "FacebookShareCallback  enter  result=" + response.Text );
		
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(response.Text) as Dictionary<string,object>;
		
		if(result.ContainsKey("id"))
		{
			Debug.Log( "FacebookShareCallback  succeed  " );
			if(FacebookShareShouldReward())
			{
				DateTime dTimeNow = DateTime.Now ;

				_lastShareTime = dTimeNow;
				PlayerPrefs.SetString(LAST_SHARE_TIME_RECORD, _lastShareTime.ToString());
    			PlayerPrefs.Save();
				
				int corns = 500;
				UserManager.GetInstance().AddCorns( corns );

				Umeng.GA.Bonus( corns, Umeng.GA.BonusSource.Source3);

				MessageWindow.GetInstance().ShowWarning( "Post complete. Reward " + corns + " coins! Have fun!");
			}
        }  
		else 
		{
     		Debug.Log( "FacebookShareCallback canceled" );
		}
		
	}

	/// <summary>
	/// Unlike the invite and life actions, a logged-out player gets no login prompt here; the post
	/// text includes the player's current stage.
	/// </summary>
	public void NotifyShareButtonClicked()
    {
		if(!FB.IsLoggedIn)
		{
			return;
		}
						
     	Debug.Log( "NotifyShareButtonClicked  enter" );

    	FB.Feed( 
        	string.Empty,
        	"www.jewelstudio.example", 
        	GAME_NAME_ON_FACEBOOK,
        	"Great jewels match game!",
        	"I am playing in Jewel Scroll 3 at stage " + UserManager.GetInstance().Stage + ". I need someone help to unlock levels!",
        	"https://cdn.jewelstudio.example/images/game-icon.png",
        	null, null, null, null, null,
        	FacebookShareCallback );
	}
	
	/// <summary>
	/// Posts a daily share whose result DailyShareCallback turns into a free continue through
	/// ShareManager; logged-out players are sent to login first.
	/// </summary>
	public void NotifyShareDailyLife()
    {
		if(!FB.IsLoggedIn)
		{
			NotifyLoginButtonClicked();
			return;
		}
		
     	Debug.Log( "NotifyShareDailyLife  enter" );

    	FB.Feed( 
        	string.Empty,
        	"https://play.google.com/store/apps/details?id=com.example.JewelScroll3", 
        	GAME_NAME_ON_FACEBOOK,
        	"Super Great Jewel Match Game!",
        	"Daily share gets rewards! Play with me now!",
        	"https://assets.jewelstudio.example/JewelScroll3/114.png",
        	null, null, null, null, null,
        	DailyShareCallback );
	}


	private void DailyShareCallback( FBResult response )
	{
     	Debug.Log( "DailyShareCallback  enter  result=" + response.Text );
		
		Dictionary<string,object> result = MiniJSON.Json.Deserialize(response.Text) as Dictionary<string,object>;

		// A post id in the response marks a completed share. The daily limit is kept by
		// ShareManager, not by _lastShareTime.
		if(result != null && result.ContainsKey("id"))
		{
			Debug.Log( "DailyShareCallback  succeed  " );
			// IsShareReady gates the reward, so a completed post outside the ready period only
			// shows the already-claimed message.
			if(ShareManager.GetInstance().IsShareReady == true)
			{
				ShareManager.GetInstance().StartFreeContinue();
				ShareManager.GetInstance().UpdateShareTime();
				
				MessageWindow.GetInstance().ShowWarning( "Share succeed, you can continue your game free now. Have FUN!");
			}
			else
			{
				MessageWindow.GetInstance().ShowWarning( "You have claimed you share reward today. Try tomorrow!");
			}
        }  
		else 
		{
     		Debug.Log( "DailyShareCallback canceled" );
			MessageWindow.GetInstance().ShowWarning( "Share failed. Check again or try later.");
		}
	}

    /// <summary>
    /// Opens the login dialog asking for email and publish_actions; the view is not switched here,
    /// because LoginCallback does that.
    /// </summary>
    public void NotifyLoginButtonClicked()
    {
     	Debug.Log( "NotifyLoginButtonClicked  enter" );
		if (!FB.IsLoggedIn)
		{
     		Debug.Log( "NotifyLoginButtonClicked  call login" );
    	   	FB.Login( "email,publish_actions", LoginCallback );
		   	loadingText.text = "Login to facebook...";
    	}
    }

    /// <summary>
    /// Facebook login callback
    /// </summary>
    private void LoginCallback(FBResult result)
    {
     	// On success this shows the loading view, pays the one-time login reward, syncs scores,
     	// saves the token, sends the /me query and fetches the picture.
     	Debug.Log( "LoginCallback  enter  result=" + result );
     	Debug.Log( "login result: " + result.Text );
		Debug.Log( "login result  error: " + result.Error );
		
     	// An SDK error only shows a warning; a result with no error but no session returns to the
     	// login view.
     	if( result.Error != null )
		{
			MessageWindow.GetInstance().ShowWarning( "Facebook login failed! error=" + result.Error );
		
     		Debug.Log( "LoginCallback   result error=" + result.Error );
			return;
		}
		else
		{
			if( !FB.IsLoggedIn )
			{
     			Debug.Log( "LoginCallback   login failed" );
				MessageWindow.GetInstance().ShowWarning( "Facebook login failed!" );
				ShowView(VIEW_LOGIN);
				return;
			}
			else
			{
				ShowView(VIEW_LOADING);
				
				// Reward
				if(UserRewardManager.GetInstance().FacebookLoginRewarded == false)
				{
					// The flag is set before the coins are added and only while it is false, so
					// the 1000-coin reward is paid once.
					UserRewardManager.GetInstance().FacebookLoginRewarded = true;

					UserManager.GetInstance().AddCorns ( 1000 );
					Umeng.GA.Bonus( 1000, Umeng.GA.BonusSource.Source4);

                    MessageWindow.GetInstance().ShowWarning("Facebook connection established! Now your game process is sync with your facebook account! Reward 1000 coins!");
					
				}
		
				// upload all my scores to server
				ParseConnection.GetInstance().UpdateLocalScoreToServer();
				
				// Check if my facebook id exist in Parse Cloud
				ParseConnection.GetInstance().CheckIfFBIDExistAtParseCloud();
				
     			SaveFacebookToken( FB.AccessToken );

				
				// parse request string
				CheckURI();
			
     			Debug.Log( "LoginCallback  user id=" + FB.UserId );

        		// Same query as GetFriendsList: own id and first name plus up to FRIENDS_LIMIT
        		// friends with first name and id, answered by APICallback.
        		FB.API( "/me?fields=id,first_name,friends.limit(" + FRIENDS_LIMIT + ").fields(first_name,id)", Facebook.HttpMethod.GET, APICallback );

        		// Pull down player picture
        		StartCoroutine("GetProfilePicture");
			}
		}
    }

	/// <summary>
	/// Sends the /me query; its answer is handled by APICallback.
	/// </summary>
	private void GetFriendsList()
	{
		if(!FB.IsLoggedIn)
		{
			return;
		}	
		
		FB.API( "/me?fields=id,first_name,friends.limit(" + FRIENDS_LIMIT + ").fields(first_name,id)", Facebook.HttpMethod.GET, APICallback );
	}
	
	/// <summary>
	/// On error the loading text changes and the cached record from SaveFriendsRecord is read; on
	/// success the raw text is cached before parsing.
	/// </summary>
	private void GetFriendsListCallback(FBResult result)
	{
     	Debug.Log( "GetFriendsListCallback  enter  result.text=" + result.Text );
	
		if (result.Error != null)
		{
			Debug.LogError( result.Error );
			loadingText.text = "Loading friends failed...";
			
			// Reading saved Record
			//
			loadingText.text = "Reading friends record...";
			RetrieveFriendsRecord();
        	NotifyFriendsLoaded();
	
			return;
		}
		

        SaveFriendsRecord( result.Text );
		profile = FBUtil.DeserializeJSONProfile( result.Text );
     	Debug.Log( "GetFriendsListCallback  first name=" + profile["first_name"] );
        
		FacebookPlayer.GetInstance().SetPlayerName( profile["first_name"] );

        friends = FBUtil.DeserializeJSONFriends( result.Text );

        NotifyFriendsLoaded();
	}

    /// <summary>
    /// Retrieve profile picture
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetProfilePicture()
    {
     	// Started by name through StartCoroutine, so renaming this method stops those calls from
     	// finding it.
     	Debug.Log( "GetProfilePicture  enter == " );
        if (FB.IsLoggedIn)
        {
            string url = "https://graph.facebook.com/" + FB.UserId + "/picture";
            url += "?access_token=" + FB.AccessToken;

            WWW www = new WWW(url);

            yield return www;

     		Debug.Log( "GetProfilePicture  www error == " + www.error );
			
            if (www.error == null)
            {
		        FacebookPlayer.GetInstance().SetPlayerTexture( www.texture );
			}
			www.Dispose();
        }
    }

	/// <summary>
	///  Facebook login api callback
	/// </summary>
	/// <param name="result"></param>
    private void APICallback(FBResult result)
    {
		// A null or failed answer logs the player out and returns to the login view, so the next
		// attempt starts with a fresh login.
		if( null == result )
		{
			Debug.LogError( "APICallback  result is null" );
			loadingText.text = "Loading friends failed...";
            FB.Logout();
			
			ShowView(VIEW_LOGIN);
			return;
        }
		
     	Debug.Log( "APICallback  enter  result.text=" + result.Text );
	
		if (result.Error != null)
		{
			Debug.LogError( result.Error );
			loadingText.text = "Loading friends failed...";
            FB.Logout();
			
			ShowView(VIEW_LOGIN);
			return;
		}
		

        // The raw text is cached before parsing so RetrieveFriendsRecord can rebuild the same
        // profile and friends later.
        SaveFriendsRecord( result.Text );
		profile = FBUtil.DeserializeJSONProfile( result.Text );
     	Debug.Log( "APICallback  first name=" + profile["first_name"] );
        
		FacebookPlayer.GetInstance().SetPlayerName( profile["first_name"] );

        friends = FBUtil.DeserializeJSONFriends( result.Text );

        NotifyFriendsLoaded();

        // Nothing else fetches the requests sent to the player. CheckPendingAppRequest shows them
        // one at a time.
        FB.API( "/me/apprequests", Facebook.HttpMethod.GET, delegate( FBResult requests )
        {
            if( requests.Error == null )
            {
                // The response's "data" list becomes the whole new queue, dropping anything left
                // from an earlier fetch.
                gRequestItems = new ArrayList( (MiniJSON.Json.Deserialize( requests.Text ) as Dictionary<string,object>)["data"] as List<object> );
                CheckPendingAppRequest();
            }
        });
    }
    
    /// <summary>
    /// With no friends it stops at a message and fetches no scores; otherwise ParseConnection's
    /// score fetch is started.
    /// </summary>
    public void NotifyFriendsLoaded()
    {
     	Debug.Log( "NotifyFriendsLoaded  enter" );

		if(friends.Count <= 0)
		{
			loadingText.text = "No friends loaded...";
			return;
		}
		
		loadingText.text = "Reading your friends score...";
		
		// Wait server call back
		ParseConnection.GetInstance().RetrieveScoresFromServer();
    }
	
	public int GetFriendsCount()
	{
		return friends.Count;
	}
	
	/// <summary>
	/// One id per friend, in the order of the friends list.
	/// </summary>
	public List<string> GetFriendsIds()
	{
		List<string> ids = new List<string>();
		
		for( int i=0; i < friends.Count; i++)
		{
			Dictionary<string, object> friend = friends[ i ] as Dictionary<string, object>;
			ids.Add( friend["id"].ToString() ) ;
     		Debug.Log( "GetFriendsIds  id=" + friend["id"].ToString() );
		}
		return ids;
	}
	
	/// <summary>
	/// Returns null for an index outside the list instead of throwing.
	/// </summary>
	public string GetFriendsId(int index)
	{
		if(index<0 || index>=friends.Count)
		{
			return null;
		}
	
		Dictionary<string, object> friend = friends[ index ] as Dictionary<string, object>;
		return friend["id"].ToString();
	}
	
	/// <summary>
	/// Sets the player texture from a picture result; errors are logged and leave the texture
	/// unchanged.
	/// </summary>
	private void MyPictureCallback(FBResult result)
	{
     	Debug.Log( "MyPictureCallback  enter" );
     	Debug.Log( "MyPictureCallback  result text=" + result.Text );
     	Debug.Log( "MyPictureCallback  result error=" + result.Error );
		if (result.Error != null)
		{
			Debug.LogError( result.Error );
			return;
		}
		
     	Debug.Log( "MyPictureCallback  set player texture  texture=" + result.Texture );
        FacebookPlayer.GetInstance().SetPlayerTexture( result.Texture );
	}

	/// <summary>
	/// Hidden parts are moved to (10000, 10000) rather than deactivated, so they stay active, and
	/// the shown part goes to the origin at FB_VIEW_Z_ORDER. An unknown index moves nothing.
	/// </summary>
	public void ShowView( int viewIndex )
	{
		switch( viewIndex )
		{
			case VIEW_LOGIN:
			{
				facebookLoginObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
				facebookLoadingObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
                inviteRewardObj.transform.localPosition = new Vector3(10000, 10000, 1);
                shareObj.transform.localPosition = new Vector3(10000, 10000, 1);
				break;
			}

			case VIEW_LOADING:
			{
				facebookLoginObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookLoadingObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
				facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
                inviteRewardObj.transform.localPosition = new Vector3(10000, 10000, 1);
                shareObj.transform.localPosition = new Vector3(10000, 10000, 1);
				break;
			}
			
			case VIEW_HIGHEST_STAGE:
			{
				facebookLoginObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookLoadingObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageLeaderboardObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
				facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
                inviteRewardObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
                shareObj.transform.localPosition = new Vector3(10000, 10000, 1);
				break;
			}
			
			case VIEW_STAGE_SCORE:
			{
				facebookLoginObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookLoadingObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
                inviteRewardObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
                shareObj.transform.localPosition = new Vector3(10000, 10000, 1);
				break;
			}
			
			case VIEW_STAGE_SHARE:
			{
				facebookLoginObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookLoadingObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				inviteRewardObj.transform.localPosition = new Vector3(10000, 10000, 1);
				shareObj.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
				break;
			}
		}
	}

    public void HideWindow()
    {
        // iTween calls OnWindowHideComplete by name on this object when the tween ends, so the
        // string must match that method's name.
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(gameObject.transform.localPosition.x, HIDE_POS_Y, gameObject.transform.localPosition.z),
                                              "time", tweenTime,
                                              "islocal", true,
                                              "onComplete", "OnWindowHideComplete",
                                              "onCompleteTarget", gameObject));
	}

    /// <summary>
    /// Restores the sub-panels ShowFacebookShareOption deactivated, leaves the share part inactive
    /// and off-screen, then deactivates the whole panel until ShowWindow activates it again.
    /// </summary>
    private void OnWindowHideComplete()
    {
        facebookLoginObj.SetActive(true);
        facebookLoadingObj.SetActive(true);
        facebookStageLeaderboardObj.SetActive(true);
        facebookStageScoreLeaderboardObj.SetActive(true);
        inviteRewardObj.SetActive(true);
        shareObj.SetActive(false);
		
		shareObj.transform.localPosition = new Vector3(10000, 10000, 0);
		
        gameObject.SetActive(false);
    }
	
    /// <summary>
	///    Facebook Share
	///    Show Facebook Share Options
    /// </summary>
	public void ShowFacebookShareOption()
	{
		// When logged out, the window opens over whichever view is already in front, and no share
		// option is shown.
		if(!FB.IsLoggedIn)
		{
            ShowWindow(false, false);
            return;
		}
		
		// ShowWindow first builds the selected-stage board, then every part but the share one is
		// deactivated, so only the share option shows, at the origin.
		ShowWindow(false, false);
		
        facebookLoginObj.SetActive(false);
        facebookLoadingObj.SetActive(false);
        facebookStageLeaderboardObj.SetActive(false);
        facebookStageScoreLeaderboardObj.SetActive(false);
		inviteRewardObj.SetActive(false);
		
		shareObj.SetActive(true);
		
		shareObj.transform.localPosition = new Vector3(0, 0, 0);
	}

    /// <summary>
    /// Does nothing before SetInit. Otherwise it activates the panel and tweens it up to
    /// SHOW_POS_Y, and unless donotConstructLeaderBoard is set it builds the highest-stage board or
    /// the board for MainView's selected stage while the tween runs.
    /// </summary>
    public void ShowWindow(bool highestStage, bool donotConstructLeaderBoard = false)
    {
		if(!_inited)
		{
			return;
		}

		gameObject.SetActive(true);
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(gameObject.transform.localPosition.x, SHOW_POS_Y, gameObject.transform.localPosition.z),
		                                      "time", tweenTime,
		                                      "islocal", true,
		                                      "onComplete", "OnWindowShowComplete",
		                                      "onCompleteTarget", gameObject));
		if(donotConstructLeaderBoard)
		{
			return;
		}
		if(highestStage)
		{
			ConstructStageLeaderBoard();
		}
		else
		{
			ConstructScoresLeaderBoard(MainView.GetInstance().SelectedStage);
		}
	}
    /// <summary>
    /// Receives the show tween's completion message and does nothing.
    /// </summary>
    private void OnWindowShowComplete()
    {
    }
	
	/// <summary>
	/// Linear search of friends; an id not in the list gives "Name?", and the boards label the
	/// player's own id "me" instead.
	/// </summary>
	public string GetFriendNameByFacebookId( string id )
	{
		for( int i=0; i < friends.Count; i++)
		{
			Dictionary<string, object> friend = friends[ i ] as Dictionary<string, object>;
			if( friend["id"].ToString().Equals( id ) )
			{
				return friend["first_name"].ToString() ;
			}
		}
		
		return "Name?";
	}

    /// <summary>
    /// When logged out, nothing happens. Scores are sorted for the stage before the friends check.
    /// Rows for each scored id come first in sorted order, ranked from 1, then each friend with no
    /// score record gets a no-score row without a rank label. For example, 3 scored ids and 2 other
    /// friends give ranks 1 to 3 and two unranked rows.
    /// </summary>
    public void ConstructScoresLeaderBoard( int targetStage )
	{
		if(!FB.IsLoggedIn)
		{
			return;
		}

		ParseConnection.GetInstance().SortByStageScore(targetStage);

		int rank = 1;
		string friendId = "DeID";
		string friendName = "DeName";
		int score = FRIENDS_LIMIT;
		
		if(friends.Count <= 0)
		{
			// Need to load friends first
			//
			ShowView(VIEW_LOADING);
			loadingText.text = "Loading your friends...";
			return;
		}
		
		GameObject go;
		GameObject _iconObj;
		UILabel _rankLabel;
		UILabel _nameLabel;
		UILabel _scoreLabel;
		UIDragPanelContents _dragPanelContents;
		
		FriendScoreItemScript _fscoItem;

    	// Destroy is deferred to the end of the frame, so DetachChildren empties the grid now and
    	// the later Reposition lays out only the new rows.
    	for(int i=0; i<facebookStageScoreUIGrid.transform.childCount; i++)
    	{
        	go = facebookStageScoreUIGrid.transform.GetChild( i ).gameObject;
        	Destroy( go );
    	}
    	facebookStageScoreUIGrid.transform.DetachChildren();

		for( int i = 0; i< ParseConnection.GetInstance().GetFacebookFriendsScoreCount(); i++)
		{
			// find next score			
			friendId = ParseConnection.GetInstance().GetFacebookIdByIndex( i );
			friendName = GetFriendNameByFacebookId(friendId);
			
			score = ParseConnection.GetInstance().GetStageScore(friendId, targetStage);
			
			go = Instantiate(friendScorePrefab) as GameObject;
			go.transform.parent = facebookStageScoreUIGrid.transform;
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
			
			_fscoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
	  		_fscoItem.FacebookId = friendId;
			
			// The score row prefab must have an iconObj child holding Rank-Label, plus
			// friendName-Label and friendScore-Label children, and must carry
			// FriendScoreItemScript and UIDragPanelContents; if a part is missing, the row setup
			// throws.
			_iconObj = go.transform.FindChild("iconObj").gameObject;
			_dragPanelContents = go.GetComponent(typeof(UIDragPanelContents))as UIDragPanelContents;
			// Linking each row to the draggable panel lets the list scroll when a row is dragged.
			_dragPanelContents.draggablePanel = fStageScoreDraggablePanel;

			_rankLabel = go.transform.FindChild("iconObj").FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel;
			_nameLabel = go.transform.FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			_scoreLabel = go.transform.FindChild("friendScore-Label").GetComponent(typeof(UILabel)) as UILabel;
			
			_rankLabel.text = rank.ToString();
			if( friendId.Equals( FB.UserId ))
			{
				_nameLabel.text = "me";
			}
			else
			{
				_nameLabel.text = friendName.ToString();
			}
			_scoreLabel.text = score.ToString();
			rank ++;
		}
		
		for(int i=0; i<friends.Count; i++)
		{
			Dictionary<string,object> friend = friends[i] as Dictionary<string,object>;
			if(ParseConnection.GetInstance().ContainsScoreFacebookId( friend["id"].ToString() ) )
			{
				continue;
			}

			friendName = GetFriendNameByFacebookId( friend["id"].ToString() );
			
			go = Instantiate(friendNoScorePrefab) as GameObject;
			go.transform.parent = facebookStageScoreUIGrid.transform;
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localPosition = new Vector3(0, 0, FB_VIEW_Z_ORDER);
			
			_fscoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
	  		_fscoItem.FacebookId = friend["id"].ToString();
			
			_iconObj = go.transform.FindChild("iconObj").gameObject;
			_dragPanelContents = go.GetComponent(typeof(UIDragPanelContents))as UIDragPanelContents;
			_dragPanelContents.draggablePanel = fStageScoreDraggablePanel;

			// No-score rows keep their name label under iconObj, unlike score rows.
			_nameLabel = go.transform.FindChild("iconObj").FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			_nameLabel.text = friendName.ToString();
			
			rank ++;
		}
		
		// Reposition lays out the new children in the grid before the view is brought forward.
		facebookStageScoreUIGrid.Reposition();

		// Show the list
		ShowView( VIEW_STAGE_SCORE );
	}
	

	/// <summary>
	/// highest stage leader board
	/// </summary>
    public void ConstructStageLeaderBoard()
	{
     	// Same layout as ConstructScoresLeaderBoard, but ordered by highest stage and labelled
     	// "stage N". The player's own row is kept here, while the map icons skip it, and rows sit
     	// at z -2.
     	Debug.Log( "|||||||||||||||||||||||ConstructStageLeaderBoard  enter" );
		if(!FB.IsLoggedIn)
		{
			return;
		}
		ParseConnection.GetInstance().SortByHighestStage();

		int rank = 1;
		string friendId = "DeID";
		string friendName = "DeName";
		int stage = 1;
		
		if(friends.Count <= 0)
		{
			// Need to load friends first
			//
			ShowView(VIEW_LOADING);
			loadingText.text = "Loading your friends...";
			return;
		}
		
		GameObject go;
		GameObject _iconObj;
		UILabel _rankLabel;
		UILabel _nameLabel;
		UILabel _stageLabel;
		UIDragPanelContents _dragPanelContents;

    	for(int i=0; i<facebookStageLeaderboardUIGrid.transform.childCount; i++)
    	{
        	go = facebookStageLeaderboardUIGrid.transform.GetChild( i ).gameObject;
        	Destroy( go );
    	}
    	facebookStageLeaderboardUIGrid.transform.DetachChildren();
		
		FriendScoreItemScript _fscoItem;
		for( int i = 0; i< ParseConnection.GetInstance().GetFacebookFriendsScoreCount(); i++)
		{
			// find next score			
			friendId = ParseConnection.GetInstance().GetFacebookIdByIndex( i );
			friendName = GetFriendNameByFacebookId(friendId);
			
			stage = ParseConnection.GetInstance().GetHighestStage(friendId);
     		Debug.Log( "ConstructStageLeaderBoard  score friend id=" + friendId );
			
			
			go = Instantiate(friendScorePrefab) as GameObject;
			go.transform.parent = facebookStageLeaderboardUIGrid.transform;
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localPosition = new Vector3(0, 0, -2f);
	  		
			_fscoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
	  		_fscoItem.FacebookId = friendId;
			
			_iconObj = go.transform.FindChild("iconObj").gameObject;
			_dragPanelContents = go.GetComponent(typeof(UIDragPanelContents))as UIDragPanelContents;
			_dragPanelContents.draggablePanel = fStageDraggablePanel;

			_rankLabel = go.transform.FindChild("iconObj").FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel;
			_nameLabel = go.transform.FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			_stageLabel = go.transform.FindChild("friendScore-Label").GetComponent(typeof(UILabel)) as UILabel;
			
			_rankLabel.text = rank.ToString();
			if( friendId.Equals( FB.UserId ))
			{
				_nameLabel.text = "me";
			}
			else
			{
				_nameLabel.text = friendName.ToString();
			}
			_stageLabel.text = "stage " + stage.ToString();
			rank ++;
		}
		
		for(int i=0; i<friends.Count; i++)
		{
			Dictionary<string,object> friend = friends[i] as Dictionary<string,object>;
			if(ParseConnection.GetInstance().ContainsScoreFacebookId( friend["id"].ToString() ) )
			{
				continue;
			}

     		Debug.Log( "ConstructStageLeaderBoard  NO score friend id=" + friend[ "id" ].ToString() );
			friendName = GetFriendNameByFacebookId( friend["id"].ToString() );
			
			go = Instantiate(friendNoScorePrefab) as GameObject;
			go.transform.parent = facebookStageLeaderboardUIGrid.transform;
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localPosition = new Vector3(0, 0, -2f);
			
			_fscoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
	  		_fscoItem.FacebookId = friend["id"].ToString();
			
			_iconObj = go.transform.FindChild("iconObj").gameObject;
			_dragPanelContents = go.GetComponent(typeof(UIDragPanelContents))as UIDragPanelContents;
			_dragPanelContents.draggablePanel = fStageDraggablePanel;

			_nameLabel = go.transform.FindChild("iconObj").FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			_nameLabel.text = friendName.ToString();
			
			rank ++;
		}
		
		facebookStageLeaderboardUIGrid.Reposition();

		// Show the list
		ShowView( VIEW_HIGHEST_STAGE );
	}
	
	
	/// <summary>
	/// Asks every row in both boards and every map icon to refresh its profile; each child must
	/// carry the matching script component, or the call throws.
	/// </summary>
	public void NotifyFriendsProfileLoaded()
	{
		GameObject go;
		FriendScoreItemScript _fScoItem;
		
	    for(int i = 0; i < facebookStageLeaderboardUIGrid.transform.childCount; i ++)
    	{
        	go = facebookStageLeaderboardUIGrid.transform.GetChild( i ).gameObject;
        	_fScoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
        	_fScoItem.UpdateFriendProfile();
    	}
    	
	    for(int i = 0; i < facebookStageScoreUIGrid.transform.childCount; i ++)
    	{
        	go = facebookStageScoreUIGrid.transform.GetChild( i ).gameObject;
        	_fScoItem = go.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
        	_fScoItem.UpdateFriendProfile();
    	}

		FriendIconItemScript _fIconItem;
    	for(int i = 0; i < facebookFriendsPlayerIconObj.transform.childCount; i ++)
    	{
        	go = facebookFriendsPlayerIconObj.transform.GetChild( i ).gameObject;
        	_fIconItem = go.GetComponent(typeof(FriendIconItemScript)) as FriendIconItemScript;
        	_fIconItem.UpdateFriendProfile();
    	}
	}
}
