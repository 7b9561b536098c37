/*
 * Reports to Unity Analytics: Start sets a user id kept in PlayerPrefs and sends system details as
 * "System"; quitting sends "PerSession" with session time, games played and the public static
 * counters, which other scripts can also use to send events through Event.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class Track : MonoBehaviour 
{
	public static int arcadeGameAmount;
	public static int ultimateGameAmount;
	public static int survivalGameAmount;
	public static int multiplayerGameAmount;
	public static int gameAmount = 0;

	public static int leaderboardWatched = 0;

	float launchTime;
	
	void Start () 
	{
		// TimeSpent counts from this component's start, not from app launch.
		launchTime = Time.realtimeSinceStartup;

		SetUserID(GetUID());

		Dictionary<string, object> properties = new Dictionary<string, object>();

		properties.Add("operatingSystem", SystemInfo.operatingSystem);
		properties.Add("systemLanguage", (Application.systemLanguage.ToString()));
		properties.Add("processorType", SystemInfo.processorType);
		// Memory sizes are sent as strings, in megabytes as SystemInfo reports them.
		properties.Add("systemMemorySize", SystemInfo.systemMemorySize.ToString());
		properties.Add("graphicsDeviceName", SystemInfo.graphicsDeviceName);
		properties.Add("graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
		properties.Add("graphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());

		Event("System", properties);
	}

	public void OnApplicationQuit()
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		properties.Add("GamesPlayedAmount", gameAmount);
		properties.Add("TimeSpent", Time.realtimeSinceStartup - launchTime);

		properties.Add("ArcadeGamesAmount", arcadeGameAmount);
		properties.Add("UltimateGamesAmount", ultimateGameAmount);
		properties.Add("SurvivalGamesAmount", survivalGameAmount);
		properties.Add("MultiplayerGamesAmount", multiplayerGameAmount);

		properties.Add("LeaderboardWatched", leaderboardWatched);

		Event("PerSession", properties);
	}

	public static void Event(string eventName_, Dictionary<string, object> data_)
	{
		Analytics.CustomEvent(eventName_, data_);
	}
	
	void SetUserID(string uid_)
	{
		Analytics.SetUserId(uid_);
	}
	
	string GetUID()
	{
		string uid = PlayerPrefs.GetString("UID");
		
		// A stored id is reused; otherwise the device identifier is saved so later launches report
		// the same user.
		if(uid != null && uid != string.Empty)
			return uid;
		
		uid = SystemInfo.deviceUniqueIdentifier;
		PlayerPrefs.SetString("UID", uid);
		
		return uid;
	}


}
