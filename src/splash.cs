/*
 * Drives the splash screen. It stretches a target's vertical scale to fit the screen aspect,
 * copies per-store app settings into PRSettings, and loads scene 1 once enough frames have passed.
 */
using UnityEngine;

public class splash : MonoBehaviour {

	public Transform ScaleTarget;
	public string appVersion = "1.2.3";
	public int Store;
	public string[] bundleID;
	public string[] appName;
	public string[] propertyID;
	
	private int splash_count = 0;
	
	public void Awake() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// On a 1920x1080 screen with localScale.x of 2, y becomes 0.5 * 2 * 1.78, about 1.78.
		var aspect = 1.0f * Screen.width / Screen.height;
		var scale  = 0.5f * ScaleTarget.localScale.x * aspect;
		
		var localScale = ScaleTarget.localScale;
		localScale.y = scale;
		ScaleTarget.localScale = localScale;
		
		// Store indexes all three arrays, so each array needs an entry at that index.
		PRSettings.Store = Store;
		PRSettings.bundleID = bundleID[Store];
		PRSettings.appName = appName[Store];
		PRSettings.propertyID = propertyID[Store];
		PRSettings.appVersion = appVersion;
		// Random.Range with int bounds excludes the max, so IDs run from 1 to 999998.
		PRSettings.clientID = Random.Range(1,999999).ToString();
		
		GoogleAnalytics.SetRes();
		
	}
	
	public void Start() {
		GoogleAnalytics.LogScreen("Splash");
	}
	
	public void Update() {
		// The count is checked before it is incremented, so the load first happens on the 152nd
		// Update.
		if (splash_count > 150) {
			if (Store == 1) {
				Application.LoadLevel(1);
			} else if (Store == 3) {
				Application.LoadLevel(1);
			} else {
				Application.LoadLevel(1);
			}
		}
			splash_count++;
	}
	
	public void Main(){}
}
