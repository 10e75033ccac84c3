// Stand-in for the ad SDK: logs each request and runs a rewarded ad's callback as watched.
using System;
using UnityEngine;

public class SDKManager {
	static SDKManager instance = new SDKManager();
	public static SDKManager GetInstance() { return instance; }
	public void AdShowRequest_Unity(int type, int id, string place, Action<bool> onWatched) {
		Debug.Log("ad " + type + " " + id + " " + place);
		if (onWatched != null) onWatched(true);
	}
	public void ResAds() { Debug.Log("ad ResAds"); }
	public void MoreGame() { Debug.Log("ad MoreGame"); }
}
