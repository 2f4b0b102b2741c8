// Stand-in for the Facebook SDK for Unity: sign-in is never available, so the player is never logged in.
// Init completes and calls back; Login, API and AppRequest call back with an FBResult whose Error says so.
using System.Collections.Generic;
using UnityEngine;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	// Null when the call succeeded.
	public string Error { get; private set; }
	public string Text { get; private set; }
	public Texture2D Texture { get; private set; }
}

public static class FB
{
	public const string NotAvailable = "Facebook sign-in is not available";

	// Never logged in: there is no Facebook account here.
	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void Logout()
	{
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds,
		int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		Fail(callback);
	}

	public static void ActivateApp()
	{
	}

	static void Fail(FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult(string.Empty, NotAvailable));
	}

	// App events are accepted and dropped.
	public static class AppEvents
	{
		public static void LogEvent(string logEvent)
		{
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
		}
	}
}
