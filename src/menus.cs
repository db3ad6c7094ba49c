/*
 * Signs the local Social user in at start and saves the outcome, then signs in again before it
 * opens the leaderboard or achievements UI.
 */
using UnityEngine;

public class menus : MonoBehaviour {
	public void Main () {}
	
	public void Start () {
		Social.localUser.Authenticate(HandleAuthentication);
	}
	
	public void ShowLeaderboard () {
		Social.localUser.Authenticate(HandleLeaderboardResult);
	}
	
	public void ShowAchievements () {
		Social.localUser.Authenticate(HandleAchievementsResult);
	}
	
	/// <summary>
	/// Saves the latest result as 1 or 0 under the Authenticated key.
	/// </summary>
	internal void HandleAuthentication(bool success) {
		if (success) PlayerPrefs.SetInt("Authenticated", 1); else PlayerPrefs.SetInt("Authenticated", 0);
	}
	
	/// <summary>
	/// The UI opens only if this sign-in succeeds, and a failure does nothing.
	/// </summary>
	internal void HandleLeaderboardResult(bool success) {
		if (success) Social.ShowLeaderboardUI ();
	}
	
	internal void HandleAchievementsResult(bool success) {
		if (success) Social.ShowAchievementsUI ();
	}
	
}
