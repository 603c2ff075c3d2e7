/*
 * Caches Facebook profile pictures in PlayerPrefs, keyed by Facebook id. RequestProfile downloads
 * a picture from the Graph API in a coroutine, SaveProfile stores it as base64 PNG text with its
 * width and height, and GetProfile rebuilds a Texture2D from those three entries. IsHaveProfile
 * checks whether any image text is stored for an id.
 */
using System;
using System.Collections;
using UnityEngine;

public class UserProfileImageManager : MonoBehaviour
{
    
    /// <summary>
    /// Each id uses three keys, made of one of these prefixes followed by the id: image, width and
    /// height.
    /// </summary>
    private const string USER_PROFILE_IMAGE_RECORD_PREFIX = "UserProfileImageRecordPre-";
	private const string USER_PROFILE_IMAGE_WIDTH_PREFIX = "UserProfileImageWidthPre-";
	private const string USER_PROFILE_IMAGE_HEIGHT_PREFIX = "UserProfileImageHeightPre-";
    
    
    
	private static UserProfileImageManager _instance;
	
	// Use this for initialization
	void Start ()
	{
		_instance = this;
	}
	
	public static UserProfileImageManager GetInstance()
	{
		return _instance;
	}
	
	public bool IsHaveProfile(string fid)
	{
		string theString = PlayerPrefs.GetString(USER_PROFILE_IMAGE_RECORD_PREFIX + fid, string.Empty);
		if (theString == null || theString.Equals(string.Empty))
		{
			return false;
		}
		return true;

	}
	
	public Texture2D GetProfile(string fid)
	{
		string imageBase64 = PlayerPrefs.GetString(USER_PROFILE_IMAGE_RECORD_PREFIX + fid, null);
		if (imageBase64 == null || imageBase64.Equals(string.Empty))
		{

			return null;
		}
		
		// GetInt gives 0 for a missing size key; LoadImage then resizes the texture to the decoded
		// image.
		int textureWidth = PlayerPrefs.GetInt(USER_PROFILE_IMAGE_WIDTH_PREFIX + fid);
		int textureHeight = PlayerPrefs.GetInt(USER_PROFILE_IMAGE_HEIGHT_PREFIX + fid);
		
		byte[] imageBytes = Convert.FromBase64String(imageBase64);
		
		Texture2D tex = new Texture2D(textureWidth, textureHeight);
		tex.LoadImage(imageBytes);

		
		return tex;
	}
	
	public void SaveProfile(string fid, Texture2D texture)
	{
        Debug.Log("UserProfileImageManager  SaveProfile  enter");
		byte[] imageBytes = texture.EncodeToPNG();
		string imageBase64 = Convert.ToBase64String(imageBytes);
        Debug.Log("UserProfileImageManager  SaveProfile length=" + imageBase64.Length);
		PlayerPrefs.SetString( USER_PROFILE_IMAGE_RECORD_PREFIX + fid, imageBase64);
		PlayerPrefs.SetInt(USER_PROFILE_IMAGE_WIDTH_PREFIX + fid, texture.width);
		PlayerPrefs.SetInt(USER_PROFILE_IMAGE_HEIGHT_PREFIX + fid, texture.height);
		
		PlayerPrefs.Save();

	}
    
    public void RequestProfile(string fid)
    {
        // Needs a login and a non-empty access token, which is appended to the request URL.
        if (!FB.IsLoggedIn)
        {
            return;
        }
        
        if(FB.AccessToken.Equals(string.Empty))
        {
            return;
        }

        StartCoroutine(RequestProfileEx(fid));
        
    }
    private IEnumerator RequestProfileEx(string fid)
    {
        string url = "https://graph.facebook.com/" + fid + "/picture";
        url += "?access_token=" + FB.AccessToken;
        WWW www = new WWW ( url);
 		yield return www;
        Debug.Log("RequestProfileEx  www error == " + www.error);
        // Only a picture that came back without an error is saved.
        if (www.error == null)
        {
            // Each read of www.texture makes a new texture: read it once, and free it once saved.
            Texture2D texture = www.texture;
            SaveProfile( fid, texture);
            Destroy(texture);
            FacebookLeaderboardPannel.GetInstance().NotifyFriendsProfileLoaded();
        }
        // Disposed whether or not the download failed; on failure nothing is saved and the panel
        // is not notified.
        www.Dispose();
    }
}
