// Stand-in for the Chartboost SDK: no ad is ever loaded; showRewardedVideo ends, on the next frame, in didFailToLoadRewardedVideo.
using System;
using System.Collections.Generic;
using UnityEngine;

// Some events are never raised: no ad is ever shown.
#pragma warning disable 0067

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

		readonly string m_Name;

		CBLocation(string name)
		{
			m_Name = name;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public static class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		static readonly List<CBLocation> s_Pending = new List<CBLocation>();
		static GameObject s_Host;

		// The failure comes on a later frame, as the SDK's answer would, so handlers added right after the call get it.
		public static void showRewardedVideo(CBLocation location)
		{
			s_Pending.Add(location);
			if (s_Host == null)
			{
				s_Host = new GameObject("Chartboost");
				UnityEngine.Object.DontDestroyOnLoad(s_Host);
				s_Host.AddComponent<ChartboostHost>();
			}
		}

		internal static void RaisePending()
		{
			CBLocation[] pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (CBLocation location in pending)
			{
				if (didFailToLoadRewardedVideo != null)
					didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
			}
		}
	}

	internal class ChartboostHost : MonoBehaviour
	{
		void Update()
		{
			Chartboost.RaisePending();
		}
	}
}
