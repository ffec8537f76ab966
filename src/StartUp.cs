using UnityEngine;

public class StartUp : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY_HERE");  
		// The object and method names must match a scene GameObject and its method, or conversion
		// data has no receiver.
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
