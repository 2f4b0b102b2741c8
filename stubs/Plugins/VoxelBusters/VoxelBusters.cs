// Stand-in for VoxelBusters Native Plugins: no native sharing here (the Facebook app and mail sharing are not available);
// plus the types the demo scripts in src/VoxelBusters name.
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	static readonly Sharing s_Sharing = new Sharing();

	public static Sharing Sharing
	{
		get { return s_Sharing; }
	}
}

namespace VoxelBusters.NativePlugins
{
	public enum eShareResult
	{
		CLOSED
	}

	public delegate void SharingCompletion(eShareResult result);

	public class MailShareComposer
	{
		public string Subject { get; set; }
		public string Body { get; set; }
		public bool IsHTMLBody { get; set; }
		public string[] ToRecipients { get; set; }
	}

	public class Sharing
	{
		public bool IsFBShareServiceAvailable()
		{
			return false;
		}

		// Mail sharing is not available: nothing is sent and the view closes at once.
		public void ShowView(MailShareComposer composer, SharingCompletion onCompletion)
		{
			Debug.LogWarning("Mail sharing is not available");
			if (onCompletion != null)
				onCompletion(eShareResult.CLOSED);
		}
	}

	[Flags]
	public enum NotificationType
	{
	}

	public enum eLeaderboardTimeScope
	{
	}

	public class Leaderboard
	{
	}
}

namespace VoxelBusters.NativePlugins.Demo
{
	public class NPDisabledFeatureDemo : MonoBehaviour
	{
	}
}

namespace VoxelBusters.Utility
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumMaskFieldAttribute : Attribute
	{
		public EnumMaskFieldAttribute(Type enumType)
		{
		}
	}
}
