/*
 * Opens a web page or a Google Play store page on Android. It calls a static Java method on an
 * activity class and passes Unity's running activity plus the given path or bundle ID.
 */
using UnityEngine;

public static class PluginSystem
{
    /// 打開網頁瀏覽器
    public static void OpenWebBrowser(string WebPath)
    {
        DoAndroidOpenWebBrowser(WebPath);
    }

    /// 打開網頁瀏覽器 - Android
    private static void DoAndroidOpenWebBrowser(string WebPath)
    {
        AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // UnityPlayer.currentActivity is the running Android Activity. The Java method receives it
        // as its first argument.
        AndroidJavaObject AndroidActivity = Player.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass MainObj = new AndroidJavaClass("tw.com.nortano.p1paymentsdk.MainActivity");
        MainObj.CallStatic("OpenWebBrowser", AndroidActivity, WebPath);
    }

    /// 打開網頁瀏覽器 - iOS
    private static void DoiOSOpenWebBrowser(string WebPath)
    {

    }
    /// 打開Google應用程式平台
    public static void OpenGooglePlay(string BundleID)
    {
		AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject AndroidActivity = Player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass MainObj = new AndroidJavaClass("tw.com.nortano.p1paymentsdk.MainActivity");
		MainObj.CallStatic("OpenGooglePlay", AndroidActivity, BundleID);
	}

	/// 打開iTunes應用程式平台
	public static void OpeniTunes(string AppID)
	{
  
	}
}
