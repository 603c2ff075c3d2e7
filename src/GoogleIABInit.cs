using UnityEngine;
 
public class GoogleIABInit : MonoBehaviour {
	// Use this for initialization
	void Start () {
        Debug.Log("GoogleIABEventListener  start  call query items");
		//first we check if we are running on an Android device or on the Unity editor
#if UNITY_ANDROID || UNITY_EDITOR
		
		// Key will start with "MII"
        GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");

#endif
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
