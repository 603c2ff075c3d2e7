/*
 * Keeps the player's and friends' per-stage scores in sync between a Parse table and PlayerPrefs.
 * Start restores the saved timestamps, row id and score JSON. UpdateLocalScoreToServer uploads the
 * local stage scores to one row keyed by the Facebook id, and RetrieveScoresFromServer fetches
 * friends' rows into friendsScore; each is held back until ten minutes have passed since its last
 * success. Parse task continuations only set fields and _pending flags, and Update acts on them on
 * the main thread, writing PlayerPrefs and notifying the leaderboard panel. The lookup and sort
 * methods then work on the in-memory friendsScore list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Parse;
using MiniJSON;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public class ParseConnection : MonoBehaviour
{
    //Parse Informations

    private const string PARSE_SCORE_TABLE_NAME           = "JQSScore";
    private const string PARSE_APP_ID                     = "YOUR_PARSE_APP_ID";
    private const string REST_API_KEY                     = "YOUR_PARSE_REST_API_KEY";
    private const string DONET_API_KEY                    = "YOUR_PARSE_DOTNET_API_KEY";
    
    /// <summary>
    /// Caps how many friend rows one retrieve query returns.
    /// </summary>
    private const int RECORD_NUM = 120;
        
    //data record
    private const string PARSE_LAST_UPDATE_DATETIME_RECORD= "ParseLastUpdateDatetimeRecord";
    private const string PARSE_LAST_RETRIEVE_DATETIME_RECORD= "ParseLastRetrieveDatetimeRecord";
    private const string PARSE_OBJECT_ID_RECORD          = "ParseObjectIdRecord";
    private const string SCORES_RECORD_NUM                = "LocalScoresRecordNum";
    private const string SCORES_RECORD                    = "LocalScoresRecord";
    
    //time gap control
    private const int PARSE_UPDATE_TIMEGAP_CONTROL = 10;     //unit:minute
    private const int PARSE_RETRIEVE_TIMEGAP_CONTROL = 10;   //unit:minute
    
    //singleton
    private static ParseConnection _instance;
    
    
    /// <summary>
    /// Times of the last successful upload and retrieve. Both default to a fixed past time, so the
    /// first call after install or ClearPlayerRecord passes the ten-minute gap check.
    /// </summary>
    private DateTime _lastUpdateTime;
    private DateTime _lastRetrieveTime;
    /// <summary>
    /// Object id of this player's row in the score table, or empty when none is known; empty makes
    /// the next upload insert a new row instead of updating one.
    /// </summary>
    private string _parseObjectId;
    private int _scoresRecordNum;
    /// <summary>
    /// Mirrors the text stored under SCORES_RECORD.
    /// </summary>
    private string _scoresJsonTxt;
    /// <summary>
    /// List of Dictionary records, each with facebookId and level1 to levelN keys for N =
    /// MapPanel.STAGE_NUM. Null means no scores are loaded, and every reader checks that first.
    /// Level values are numbers or strings depending on where the record came from, so readers go
    /// through ToString and int.Parse.
    /// </summary>
    private List<object> friendsScore;
    
    private bool _pendingRetrieveOperation;
    /// <summary>
    /// Set by Parse task continuations and consumed by Update, so that PlayerPrefs and the panel
    /// are only touched from the main thread.
    /// </summary>
    private bool _pendingSaveScoresJsonTxt;
    /// <summary>
    /// JSON for Update to store when it sees _pendingSaveScoresJsonTxt; assigned before that flag
    /// is raised.
    /// </summary>
    private string _pendingSaveScoresJsonString;
    private bool _pendingSaveUpdateTime;
    private bool _pendingSaveRetrieveTime;
    private bool _pendingScoresLoaded;
    private bool _pendingScoresFailed;
    private bool _pendingSetParseObjectId;
    

    /// <summary>
    /// Restores state from PlayerPrefs. GetScoresJsonTxt runs last and merges the player's own
    /// local scores into the loaded list, but only if Facebook is already logged in at this point.
    /// </summary>
    void Start()
    {
        // GetInstance returns null until this component's Start has run.
        _instance = this;
        GetUpdateTime();
        GetRetrieveTime();
        GetParseObjectId();
        GetScoresJsonTxt();
    }
    
    /// <summary>
    /// Each flag is cleared before its action, so a continuation that raises it again during the
    /// action is handled on the next frame instead of being lost.
    /// </summary>
    void Update()
    {
        if( _pendingSaveUpdateTime )
        {
            _pendingSaveUpdateTime = false;
            SaveUpdateTime();
        }
        
        if( _pendingSaveRetrieveTime )
        {
            _pendingSaveRetrieveTime = false;
            SaveRetrieveTime();
        }

        if( _pendingSetParseObjectId )
        {
            _pendingSetParseObjectId = false;
            SetParseObjectId();
        }
        
        if( _pendingSaveScoresJsonTxt )
        {
            _pendingSaveScoresJsonTxt = false;
            SaveScoresJsonTxt(_pendingSaveScoresJsonString);
        }
        
        // The player's current scores are merged in before the panel hears of the successful load,
        // so the panel sees local progress as well as the server rows.
        if(_pendingScoresLoaded )
        {
            _pendingScoresLoaded = false;
            UpdateMyScoresToLocal();
            FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(true);
        }

        if( _pendingScoresFailed )
        {
            _pendingScoresFailed = false;
            FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
        }
    }
    
    public static ParseConnection GetInstance()
    {
        return _instance;
    }
    
    /// <summary>
    /// Resets the timestamps to the past default so the next upload and retrieve are not blocked by
    /// the time gap, and forgets the row, so the next upload makes a new one.
    /// </summary>
    public void ClearPlayerRecord()
    {
        Debug.Log("ParseConnection  clear all records!");
        // Empties the stored score JSON but leaves friendsScore in memory as it is, so HaveScores
        // and the lookups keep their results until the next load.
        SaveScoresJsonTxt(string.Empty);
        _lastUpdateTime = new DateTime(2000, 1, 1, 1, 1, 1);
        PlayerPrefs.SetString( PARSE_LAST_UPDATE_DATETIME_RECORD, _lastUpdateTime.ToString());
        _lastRetrieveTime = new DateTime(2000, 1, 1, 1, 1, 1);
        PlayerPrefs.SetString( PARSE_LAST_RETRIEVE_DATETIME_RECORD, _lastRetrieveTime.ToString());
        _parseObjectId = string.Empty;
        PlayerPrefs.SetString( PARSE_OBJECT_ID_RECORD, string.Empty);
        
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Loads the saved JSON into friendsScore. An empty record sets friendsScore to null, and JSON
    /// that is not a list also gives null through the as cast.
    /// </summary>
    private string GetScoresJsonTxt()
    {
        Debug.Log("GetScoresJsonTxt   enter");
        _scoresJsonTxt = PlayerPrefs.GetString(SCORES_RECORD, string.Empty);
        if (_scoresJsonTxt.Equals(string.Empty))
        {
            Debug.Log("GetScoresJsonTxt   No scores record");
            friendsScore = null;
            return _scoresJsonTxt;
        }
        
        friendsScore = Json.Deserialize(_scoresJsonTxt) as List<object>;
        
        Debug.Log("GetScoresJsonTxt   _scoresJsonTxt.=" + _scoresJsonTxt);
        // Overwrites the player's own saved scores with the live values from StageManager.
        UpdateMyScoresToLocal();
        
        return _scoresJsonTxt;
    }
    
    public bool HaveScores()
    {
        if( friendsScore == null )
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Writes straight to PlayerPrefs, so it must run on the main thread; the async retrieve path
    /// reaches it through _pendingSaveScoresJsonTxt.
    /// </summary>
    private void SaveScoresJsonTxt(string txt)
    {
        Debug.Log("SaveScoresJsonTxt  enter");
        _scoresJsonTxt = txt;
        PlayerPrefs.SetString(SCORES_RECORD, _scoresJsonTxt);
        PlayerPrefs.Save();
    }
    
    private void SaveUpdateTime()
    {
        Debug.Log("SaveUpdateTime  enter");
        // Stamps the local clock time; the gap checks also compare against DateTime.Now, so both
        // sides use the same clock.
        _lastUpdateTime = DateTime.Now;
        PlayerPrefs.SetString( PARSE_LAST_UPDATE_DATETIME_RECORD, _lastUpdateTime.ToString());
        PlayerPrefs.Save();
    }
    
    private void SaveRetrieveTime()
    {
        Debug.Log("SaveRetrieveTime  enter");
        _lastRetrieveTime = DateTime.Now;
        PlayerPrefs.SetString( PARSE_LAST_RETRIEVE_DATETIME_RECORD, _lastRetrieveTime.ToString());
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// A missing, empty or unparsable stored value falls back to the fixed past default, which lets
    /// the next upload through the gap check.
    /// </summary>
    private DateTime GetUpdateTime()
    {
        string theString = PlayerPrefs.GetString(PARSE_LAST_UPDATE_DATETIME_RECORD, null);
        if (theString == null || theString.Equals(string.Empty))
        {
            _lastUpdateTime = new DateTime(2000, 1, 1, 1, 1, 1);
            Debug.Log("ParseConnection  GetUpdateTime  default   last update time=" + _lastUpdateTime);
            return _lastUpdateTime;
        }
        // A value that does not parse is replaced by the default instead of throwing out of Start.
        try{
            _lastUpdateTime = DateTime.Parse(theString);
        }
        catch( Exception)
        {
            _lastUpdateTime = new DateTime(2000, 1, 1, 1, 1, 1);
        }
        Debug.Log("ParseConnection  GetUpdateTime  leave  last update time=" + _lastUpdateTime);
        return _lastUpdateTime;
    }
    
    /// <summary>
    /// Same steps as GetUpdateTime, for the retrieve timestamp.
    /// </summary>
    private DateTime GetRetrieveTime()
    {
        string theString = PlayerPrefs.GetString(PARSE_LAST_RETRIEVE_DATETIME_RECORD, null);
        if (theString == null || theString.Equals(string.Empty))
        {
            _lastRetrieveTime = new DateTime(2000, 1, 1, 1, 1, 1);
            Debug.Log("ParseConnection  GetRetrieveTime  default   last retrieve time=" + _lastRetrieveTime);
            return _lastRetrieveTime;
        }
        
        try{
            _lastRetrieveTime = DateTime.Parse(theString);
        }
        catch( Exception)
        {
            _lastRetrieveTime = new DateTime(2000, 1, 1, 1, 1, 1);
        }
        Debug.Log("ParseConnection  GetRetrieveTime  leave  last retrieve time=" + _lastRetrieveTime);
        
        return _lastRetrieveTime;
    }
    
    /// <summary>
    /// A missing key gives an empty id, so the next upload inserts a row.
    /// </summary>
    private string GetParseObjectId()
    {
        string theObjectId = PlayerPrefs.GetString(PARSE_OBJECT_ID_RECORD, null);
        if (theObjectId == null || theObjectId.Equals(string.Empty))
        {
            _parseObjectId = string.Empty;
            Debug.Log("ParseConnection  GetParseObjectId  default   ");
            return _parseObjectId;
        }
        _parseObjectId = theObjectId;
        Debug.Log("ParseConnection  GetRetrieveTime  leave  _parseObjectId=" + _parseObjectId);
        return _parseObjectId;
    }
    
    /// <summary>
    /// Persists the _parseObjectId that a continuation set in memory; called from Update.
    /// </summary>
    private void SetParseObjectId()
    {
        Debug.Log("SetParseObjectId  enter");
        PlayerPrefs.SetString(PARSE_OBJECT_ID_RECORD, _parseObjectId);
        PlayerPrefs.Save();
    }

    public void TestUploadDataToServer()
    {
    }
    /// <summary>
    /// Looks up the first row whose facebookId is the logged-in user's and adopts its object id, so
    /// a later upload updates that row instead of inserting another. A canceled or faulted lookup
    /// only logs and leaves the id unchanged.
    /// </summary>
    public void CheckIfFBIDExistAtParseCloud()
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery(PARSE_SCORE_TABLE_NAME)
            .WhereEqualTo("facebookId", FB.UserId);
        
        query.FirstAsync().ContinueWith(t => 
            {
            if (t.IsCanceled)
            {
                Debug.Log("CheckIfFBIDExist   IsCanceled");
            }
            else if (t.IsFaulted)
            {
                Debug.Log("CheckIfFBIDExist   IsFaulted  exception=" + t.Exception);
            }
            else
            {
                // Stored in memory here; Update persists it when it sees _pendingSetParseObjectId.
                ParseObject facebookIdObject = t.Result;
                _parseObjectId = facebookIdObject.ObjectId;
                _pendingSetParseObjectId = true;
                
                Debug.Log("CheckIfFBIDExist   successfully id=" + facebookIdObject.ObjectId);
            }
            return;
        });
    }

    //should exec after check if id exist
    public void UpdateLocalScoreToServer()
    {
        
        // The row is keyed by FB.UserId, so nothing is uploaded without a login.
        if (!FB.IsLoggedIn )
        {
            return;
        }
        
        // Sets a process-wide callback that accepts a server certificate only when there are no
        // SSL policy errors.
        ServicePointManager.ServerCertificateValidationCallback = delegate ( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) 
        { 
            Debug.Log("UpdateLocalScoreToServer   server certificate validete");
            return sslPolicyErrors == SslPolicyErrors.None; 
        };

        //time check
        DateTime now = DateTime.Now;
        // Minutes since the last successful upload. With the last upload at 10:00 and now 10:07
        // this gives 7, below 10, so the call is declined; at 10:10 it gives 10 and the upload
        // goes ahead.
        double diffInMinutes = now.Subtract(_lastUpdateTime).TotalMinutes;
        
        if( diffInMinutes >= PARSE_UPDATE_TIMEGAP_CONTROL )
        {
            // No known row id, so a new row is created.
            if( _parseObjectId.Equals(string.Empty) )
            {
                ParseObject gameScore = new ParseObject(PARSE_SCORE_TABLE_NAME);

                gameScore["facebookId"] = FB.UserId;
                // Stage i+1 is stored under key level(i+1), giving level1 to levelN, the same keys
                // the readers use.
                for( int i = 0; i < MapPanel.STAGE_NUM; i++ )
                {
                    gameScore["level" + (i+1)] = StageManager.StageScore(i + 1);
                }

                // Only a successful save records the new id and timestamp, through flags, so a
                // failure leaves the gap open and the next call can retry at once.
                gameScore.SaveAsync().ContinueWith(task => {
                    Debug.Log("UpdateLocalScoreToServer   returned");
                    
                    if (task.IsCanceled)
                    {
                        Debug.Log("UpdateLocalScoreToServer   IsCanceled");
                    }
                    else if (task.IsFaulted)
                    {
                        Debug.Log("UpdateLocalScoreToServer   IsFaulted  exception=" + (task.Exception));
                    }
                    else
                    {
                        Debug.Log("UpdateLocalScoreToServer   successfully  gamescore=" + gameScore.ToString());
                        // The successful save fills in ObjectId; Update persists it through the
                        // flag.
                        _parseObjectId = gameScore.ObjectId;
                        _pendingSetParseObjectId = true;
                        _pendingSaveUpdateTime = true;
                    }
                    return;
                        
                });

            }
            else
            {

                // A known row id is set on a fresh ParseObject, so SaveAsync updates that row
                // instead of inserting one.
                ParseObject gameScore = new ParseObject(PARSE_SCORE_TABLE_NAME);
                
                gameScore["facebookId"] = FB.UserId;
                gameScore.ObjectId = _parseObjectId;
                for( int i = 0; i < MapPanel.STAGE_NUM; i++ )
                {
                    gameScore["level" + (i+1)] = StageManager.StageScore(i + 1);
                }
                
                gameScore.SaveAsync().ContinueWith(task => {
                    Debug.Log("UpdateLocalScoreToServer   returned");
                    
                    if (task.IsCanceled)
                    {
                        Debug.Log("UpdateLocalScoreToServer   IsCanceled");
                    }
                    else if (task.IsFaulted)
                    {
                        Debug.Log("UpdateLocalScoreToServer   IsFaulted  exception=" + (task.Exception));
                    }
                    else
                    {
                        Debug.Log("UpdateLocalScoreToServer   successfully  gamescore=" + gameScore.ToString());
                        // Only the timestamp needs saving; the row id is already stored.
                        _pendingSaveUpdateTime = true;
                    }
                    
                    return;
                        
                });

            }

        }
        else
        {
            Debug.Log("UpdateLocalScoreToServer   declined by time control");
        }

        

    }
    
    public void RetrieveScoresFromServer()
    {
        Debug.Log("RetrieveScoresFromServer   enter  11");       
        // Every path ends in a NotifyScoresLoaded call, either here, below, or from Update through
        // the success and failure flags, so the panel always gets an answer.
        if (!FB.IsLoggedIn)
        {
            Debug.Log("RetrieveScoresFromServer   !IsLoggedIn");
            FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
            return ;
        }
        
        ServicePointManager.ServerCertificateValidationCallback = delegate ( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) 
        { 
            Debug.Log("RetrieveScoresFromServer   server certificate validete");
            return sslPolicyErrors == SslPolicyErrors.None; 
        };

        //time check
        DateTime now = DateTime.Now;
        // Minutes since the last successful retrieve, checked against the same ten-minute gap as
        // uploads.
        double diffInMinutes = now.Subtract(_lastRetrieveTime).TotalMinutes;

        if( diffInMinutes >= PARSE_RETRIEVE_TIMEGAP_CONTROL )
        {
            Debug.Log("RetrieveScoresFromServer  enter  22");
            
            // Asks for rows whose facebookId is among the panel's friend ids, at most RECORD_NUM
            // of them.
            ParseQuery<ParseObject> query = ParseObject.GetQuery(PARSE_SCORE_TABLE_NAME)
                .WhereContainedIn("facebookId", FacebookLeaderboardPannel.GetInstance().GetFriendsIds())
                .Limit(RECORD_NUM);

            query.FindAsync().ContinueWith(task => 
            { 
                    Debug.Log("RetrieveScoresFromServer   returned");
                    if (task.IsCanceled)
                    {
                        Debug.Log("TestUploadDataToServer   IsCanceled");
                        _pendingScoresFailed = true;
                    }
                    else if (task.IsFaulted)
                    {
                        Debug.Log("TestUploadDataToServer   IsFaulted  exception=" + task.Exception);
                        _pendingScoresFailed = true;
                    }
                    else
                    {
                        var scores = task.Result;
                        
                        //write to json area
                        // Built aside and handed over whole, so the main thread never reads a half-built list.
                        List<object> loaded = new List<object>();
                        foreach (var aScore in scores)
                        {
                            // Each row becomes a dictionary holding facebookId and every levelN
                            // key; a stage the row lacks is set to 0, so readers can index any
                            // stage from 1 to N without a missing key.
                            Dictionary<string, object>stageScore = new Dictionary<string, object>();
                            stageScore["facebookId"] = aScore.Get<string>("facebookId");
                            for( int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++ )
                            {
                                if( aScore.ContainsKey("level" + stage))
                                {
                                    stageScore["level" + stage] = aScore.Get<int>("level" + stage);
                                }
                                else
                                {
                                    stageScore["level" + stage] = 0;
                                }
                            }
                            loaded.Add(stageScore);
                        }

                        //write to local area
                        // The text before its flag: Update may run between the two lines.
                        _pendingSaveScoresJsonString = Json.Serialize(loaded);
                        friendsScore = loaded;
                        _pendingSaveScoresJsonTxt = true;
                        // The retrieve time is stamped only on success, so a failed query can be
                        // retried right away.
                        _pendingSaveRetrieveTime = true;
                        _pendingScoresLoaded = true;

                    }
                    return;
            });


        }
        else
        {
            // Declined by the gap: the panel is told the load failed, although friendsScore may
            // still hold earlier results.
            FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
            Debug.Log("RetrieveScoresFromServer  declined by time control");
        }



    }
    
    /// <summary>
    /// Returns the last stage in the leading run of positive scores for fid. For level1=50,
    /// level2=30, level3=0 it returns 2; a record with level1=0 gives 0. It returns -1 when no
    /// scores are loaded or no record has that id.
    /// </summary>
    public int GetHighestStage(string fid)
    {
        if( friendsScore == null )
        {
            return -1;
        }
        
        int retVal = -1;
        int theScore = 0;
        foreach( object item in friendsScore )
        {
            Dictionary<string, object> aRecord = item as Dictionary<string, object>;
            if( aRecord["facebookId"].ToString().Equals(fid) )
            {
                retVal = 0;
                for( int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++ )
                {
                    theScore = int.Parse( aRecord["level"+stage] .ToString());
                    
                    if(	theScore >0 )
                    {
                        retVal = stage;
                    }
                    else
                    {
                        return retVal;
                    }
                }
            }
        }

        return retVal;
    }
    
    /// <summary>
    /// Returns fid's score at stage, or -1 when no scores are loaded or no record matches; if
    /// several records share the id, the last one wins. stage must be between 1 and
    /// MapPanel.STAGE_NUM, since other keys are absent and the indexer throws.
    /// </summary>
    public int GetStageScore(string fid, int stage)
    {
        if( friendsScore == null )
        {
            return -1;
        }
        
        int retVal = -1;
        foreach( object item in friendsScore )
        {
            Dictionary<string, object> aRecord = item as Dictionary<string, object>;
            if( aRecord["facebookId"].ToString().Equals(fid) )
            {
                retVal = int.Parse( aRecord["level"+stage] .ToString());
            }
        }
        return retVal;
        
    }

    /// <summary>
    /// Sorts friendsScore in place, highest score at the given stage first, so GetFacebookIdByIndex
    /// then follows this order. List.Sort is not stable, so tied records may come in any order.
    /// </summary>
    public void SortByStageScore(int stage)
    {
        if( friendsScore == null )
        {
            return;
        }

        friendsScore.Sort(( a, b ) => {
            Dictionary<string, object> aRecord1 = a as Dictionary<string, object>;
            Dictionary<string, object> aRecord2 = b as Dictionary<string, object>;
            int aScore1 = int.Parse( aRecord1["level"+stage].ToString());
            int aScore2 = int.Parse( aRecord2["level"+stage].ToString());
            return aScore2.CompareTo(aScore1);
        });
    }
    
    /// <summary>
    /// Sorts in place by each record's highest stage, counted as in GetHighestStage, largest first.
    /// Scores 10, 0, 20 rank as stage 1, because the count stops at the first stage without a
    /// positive score.
    /// </summary>
    public void SortByHighestStage()
    {
        if( friendsScore == null )
        {
            return;
        }
        
        friendsScore.Sort(( a, b ) => {
            Dictionary<string, object> aRecord1 = a as Dictionary<string, object>;
            Dictionary<string, object> aRecord2 = b as Dictionary<string, object>;
            int highestStage1 = 0;
            int highestStage2 = 0;
            int theScore;
            for(int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++)
            {
                theScore = int.Parse( aRecord1["level"+stage].ToString());
                if(	theScore > 0 )
                {
                    highestStage1 = stage;
                }
                else
                {
                    break;
                }
            }
            
            for(int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++)
            {
                theScore = int.Parse( aRecord2["level"+stage].ToString());
                if(	theScore > 0 )
                {
                    highestStage2 = stage;
                }
                else
                {
                    break;
                }
            }

            return highestStage2.CompareTo(highestStage1);
        });
    }
    
    /// <summary>
    /// Includes the player's own record once UpdateMyScoresToLocal has added it.
    /// </summary>
    public int GetFacebookFriendsScoreCount()
    {
        if( friendsScore == null )
        {
            return 0;
        }
        return friendsScore.Count;
    }
    
    /// <summary>
    /// Returns null for no scores or an index out of range instead of throwing; indices follow the
    /// most recent sort.
    /// </summary>
    public string GetFacebookIdByIndex(int index)
    {
        if( friendsScore == null )
        {
            return null;
        }

        if( index < 0 || index >= friendsScore.Count )
        {
            return null;
        }

        Dictionary<string, object> record = friendsScore[index] as Dictionary<string, object>;

        return record["facebookId"].ToString();
    }
    
    /// <summary>
    /// ContainsValue checks every value of each record, not only the facebookId entry.
    /// </summary>
    public bool ContainsScoreFacebookId(string fid)
    {
        if( friendsScore == null )
        {
            return false;
        }

        foreach (object aRecord in friendsScore) 
        {
            Dictionary<string, object> record = aRecord as Dictionary<string, object>;
            if( record.ContainsValue(fid))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes the logged-in player's StageManager scores, as strings, into their record, or appends
    /// a new record, so the leaderboard shows local progress. Does nothing when no scores are
    /// loaded or Facebook is not logged in.
    /// </summary>
    public void UpdateMyScoresToLocal()
    {
        if( friendsScore == null )
        {
            return;
        }
        
        if (!FB.IsLoggedIn)
        {
            return ;
        }

        Debug.Log("UpdateMyScoresToLocal  DO");

        // Decides between updating an existing record and appending one; every record with the
        // player's id is updated.
        bool hadMe = false;
        foreach( object item in friendsScore )
        {
            Dictionary<string, object> aRecord = item as Dictionary<string, object>;
            if( aRecord["facebookId"].ToString().Equals(FB.UserId))
            {
                for( int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++ )
                {
                    aRecord["level" + stage] = StageManager.StageScore(stage).ToString();
                }
                hadMe = true;
            }
        }

        if( !hadMe )
        {
            Dictionary<string, object> myScore = new Dictionary<string, object>();
            myScore["facebookId"] = FB.UserId;
            for( int stage = 1; stage <= MapPanel.STAGE_NUM; stage ++ )
            {
                myScore["level" + stage] = StageManager.StageScore(stage).ToString();
            }

            // The appended record lives only in memory; it is not written to PlayerPrefs here.
            friendsScore.Add(myScore);
        }
    }
}
