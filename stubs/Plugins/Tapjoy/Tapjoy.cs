// Stand-in for the Tapjoy SDK: never connected and no ads are ever available; a content request ends in OnRequestFailure.
using System;

// Some events are never raised: no ad is ever shown.
#pragma warning disable 0067

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected
		{
			get { return false; }
		}

		// There is no Tapjoy service to connect to; IsConnected stays false.
		public static void Connect()
		{
		}

		public static void ActionComplete(string actionId)
		{
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentDismiss;

		readonly string m_Name;

		TJPlacement(string name)
		{
			m_Name = name;
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return m_Name;
		}

		public void RequestContent()
		{
			if (OnRequestFailure != null)
				OnRequestFailure(this, "Tapjoy is not available");
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		public bool IsContentReady()
		{
			return false;
		}

		// Nothing to show.
		public void ShowContent()
		{
		}
	}
}

// Imported by src with nothing used from it (internal marker keeps the namespace visible to other assemblies).
namespace Tapjoy
{
	internal static class NamespaceMarker { }
}
