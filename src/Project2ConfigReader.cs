/*
 * The ReadConfig coroutine loads the "Setting" text asset, parses it as XML, and fills the three
 * setting objects this instance returns. It writes the packing fields into the shared
 * S_PackingInfo from PackingInfoMgr and sets the static ClientVersion. Each section is optional,
 * so a missing section leaves its defaults. Missing child elements become empty strings through
 * GetText.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

/// <summary>
/// 讀取參數設定檔 Resources/Setting (XML，與 VELDAVELConfigReader 相同的格式)：
/// Policy Server 的位址、設定檔中的登入帳號密碼、Web Server 的網址、Client 版本與打包資訊(PackingInfoMgr)
/// </summary>
public class Project2ConfigReader
{
	// Client 版本，顯示在登入畫面，並與 Policy Server 回傳的版本比對
	public static string ClientVersion = string.Empty;

	private PolicyServerSetting m_PolicyServerSetting = new PolicyServerSetting();
	private ServerSetting m_ServerSetting = new ServerSetting();
	private WebServerSetting m_WebServerSetting = new WebServerSetting();

	public PolicyServerSetting GetPolicyServerSetting()
	{
		return m_PolicyServerSetting;
	}

	public ServerSetting GetServerConfig()
	{
		return m_ServerSetting;
	}

	public WebServerSetting GetWebServerConfig()
	{
		return m_WebServerSetting;
	}

	/// <summary>
	/// 讀取設定檔。沒有檔案時記錄錯誤，保留預設值(空的位址)
	/// </summary>
	public IEnumerator ReadConfig()
	{
		TextAsset textAsset = (TextAsset)Resources.Load("Setting", typeof(TextAsset));
		// Waits one frame after loading, before parsing.
		yield return null;

		//確認是否有檔案
		if (textAsset == null || textAsset.text.Length == 0)
		{
			Debug.LogError("無法載入設定檔 : /Resource/Setting");
			yield break;
		}

		XmlDocument xmlDoc = new XmlDocument();
		// Stops the parser from fetching external DTDs or entities.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(textAsset.text);

		// Policy Server
		XmlNode node = xmlDoc.SelectSingleNode("descendant::PolicyServerSetting");
		if (node != null)
		{
			m_PolicyServerSetting.ServerIP = GetText(node, "ServerIP");
			// A failed parse sets the port to 0, replacing any earlier value.
			int.TryParse(GetText(node, "ServerPort"), out m_PolicyServerSetting.ServerPort);
		}

		// 設定檔中的登入帳號
		node = xmlDoc.SelectSingleNode("descendant::ServerSetting");
		if (node != null)
		{
			m_ServerSetting.ID = GetText(node, "ID");
			m_ServerSetting.Password = GetText(node, "Password");
		}

		// Web Server
		node = xmlDoc.SelectSingleNode("descendant::WebServerSetting");
		if (node != null)
		{
			m_WebServerSetting.ServerURL = GetText(node, "ServerURL");
		}

		// 打包資訊：上架通路、TalkingData 的 AppID、回報問題的收件人
		node = xmlDoc.SelectSingleNode("descendant::PackingInfo");
		if (node != null)
		{
			S_PackingInfo packingInfo = PackingInfoMgr.GetNowPackingInfo();
			packingInfo.DistributionChannel = GetText(node, "DistributionChannel");
			// Only the exact text "1" enables the flag; "true" gives false.
			packingInfo.bGooglePlay = GetText(node, "GooglePlay") == "1";
			packingInfo.biTuneStore = GetText(node, "iTuneStore") == "1";
			packingInfo.TalkingDataID = GetText(node, "TalkingDataID");
			XmlNodeList recipients = node.SelectNodes("descendant::MailToRecipient");
			// The list is replaced each time and is empty when there are no MailToRecipient
			// elements.
			packingInfo.m_mailToRecipients = new string[recipients.Count];
			for (int i = 0; i < recipients.Count; i++)
				packingInfo.m_mailToRecipients[i] = recipients[i].InnerText.Trim();
		}

		// Matches the first ClientVersion element anywhere in the document.
		ClientVersion = GetText(xmlDoc.DocumentElement, "ClientVersion");

		Debug.Log("ReadConfig: PolicyServer[" + m_PolicyServerSetting.ServerIP + ":" + m_PolicyServerSetting.ServerPort + "] Version[" + ClientVersion + "]");
	}

	// 子節點的文字，沒有這個節點時傳回空字串
	private static string GetText(XmlNode node, string name)
	{
		// A descendant search returns the first match in document order, including one nested
		// deeper.
		XmlNode child = node.SelectSingleNode("descendant::" + name);
		if (child == null)
			return string.Empty;
		return child.InnerText.Trim();
	}
}
