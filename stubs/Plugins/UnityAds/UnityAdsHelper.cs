// Stand-in for the Unity Ads helper script: ads are never ready; ShowAd ends, on the next frame, in its failure callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityAdsHelper : MonoBehaviour
{
	static readonly List<Action> s_PendingFailures = new List<Action>();
	static GameObject s_Host;

	public static bool IsReady(string zoneId)
	{
		return false;
	}

	public static void ShowAd(string zoneId, Action handleFinished, Action handleSkipped, Action handleFailed)
	{
		Debug.LogWarning("Unity Ads: no ad is available for zone " + zoneId);
		if (handleFailed == null)
			return;
		s_PendingFailures.Add(handleFailed);
		if (s_Host == null)
		{
			s_Host = new GameObject("UnityAdsHelper");
			DontDestroyOnLoad(s_Host);
			s_Host.AddComponent<UnityAdsHelper>();
		}
	}

	void Update()
	{
		Action[] pending = s_PendingFailures.ToArray();
		s_PendingFailures.Clear();
		foreach (Action handleFailed in pending)
			handleFailed();
	}
}
