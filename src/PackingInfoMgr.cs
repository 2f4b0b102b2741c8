using UnityEngine;

/// <summary>
/// 打包(發行版本)的資訊
/// </summary>
public class S_PackingInfo
{
	// TalkingData 的 AppID，空字串表示不啟動 TalkingData
	public string TalkingDataID = string.Empty;
	// 發行通路
	public string DistributionChannel = string.Empty;
	// 是否上架 Google Play / iTunes Store (可以 IAP)
	public bool bGooglePlay = false;
	public bool biTuneStore = false;
	// 回報問題的收件人
	public string[] m_mailToRecipients = new string[0];
}

/// <summary>
/// 目前打包的資訊：由 Project2ConfigReader 從設定檔 Resources/Setting 的 PackingInfo 讀入(上架通路、TalkingData、收件人)。
/// 這個版本所有資源都打包在 Resources/ 裡面
/// </summary>
public static class PackingInfoMgr
{
	private static S_PackingInfo m_NowPackingInfo = new S_PackingInfo();

	public static S_PackingInfo GetNowPackingInfo()
	{
		return m_NowPackingInfo;
	}

	/// <summary>
	/// 某類資源是否打包在 Resources 裡，以及打包時的版本；
	/// 伺服器上的版本比打包的新時才從 AssetBundle 讀取
	/// </summary>
	public static void GetNowPackingInfo(ENUM_GameResourceType emType, ref bool bInResource, ref int ResourcePackTime)
	{
		bInResource = true;
		ResourcePackTime = int.MaxValue;
	}
}
