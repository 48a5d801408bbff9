using UnityEngine;
using CalneLor;

public class DemoScene : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Initialize manager before make other calls
		CalneLorManager.Initialize();

		// Cache fullscreen ad
		CalneLorManager.CacheInterstitial();

		// Init GCM
		CalneLorManager.InitGCM("YOUR_GCM_SENDER_ID");

		// Make login event after half a second
		Invoke("Login", 0.5f);

		// Show fullscreen ad after 2 seconds
		Invoke("ShowAd", 2.0f);
	}
	
	void Login ()
	{
		CalneLorManager.TrackEvent("login");	
	}

	void ShowAd ()
	{
		// Show cached fullscreen ad
		CalneLorManager.OpenInterstitial();
	}
}
