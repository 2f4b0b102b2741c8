/*
 * Reads an XML settings text, either as the Setting text asset through Unity Resources or straight
 * from the project's Resources folder on disk. It turns the text's ServerSetting, DataSetting and
 * UserSetting sections into setting objects kept in fields. Each section parser loads the whole
 * string into its own XmlDocument and finds its elements by descendant XPath. The getters only
 * hand back those fields, so one of the ReadConfig methods must run first for them to hold parsed
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class VELDAVELConfigReader
{
	private VELDAVELServerSetting		m_ServerSetting;
	private DataSetting				m_DataSetting;
	private UserSetting				m_UserSetting;
	/// <summary>
	/// Template map keyed by template name; GetTemplateSettings returns this same instance, so
	/// callers can change its contents.
	/// </summary>
	private Dictionary<string,VELDAVELTemplateSetting> m_TemplateSettings = new Dictionary<string, VELDAVELTemplateSetting>();
	public VELDAVELServerSetting GetServerConfig ()
	{
		return m_ServerSetting;
	}

	public DataSetting GetDataConfig ()
	{
		return m_DataSetting;
	}

	public UserSetting GetUserConfig ()
	{
		return m_UserSetting;
	}

	public Dictionary<string,VELDAVELTemplateSetting> GetTemplateSettings()
	{
		return m_TemplateSettings;
	}

	public void ReadConfig_FromResource()
	{
		// Resources.Load finds an asset named Setting, without extension, in any Resources folder;
		// a missing or empty asset logs an error and returns, leaving earlier settings as they
		// were.
		TextAsset textAsset = (TextAsset)Resources.Load("Setting", typeof(TextAsset));

		//確認是否有檔案
		if(textAsset == null || textAsset.text.Length == 0)
		{
			Debug.LogError("無法載入設定檔 : /Resource/Setting.txt");
			return;
		}

		m_ServerSetting = GetServerSetting(textAsset.text);
		m_DataSetting = GetDataSetting(textAsset.text);
		m_UserSetting = GetUserSetting(textAsset.text);
	}

	public void ReadConfig_FromFile()
	{
		//讀檔
		string path = Application.dataPath+"/Resources/Setting.txt";
		StreamReader sr = new StreamReader(path);
        string info = sr.ReadToEnd();
		sr.Close();
		Debug.Log ("ReadConfig: " + path);
		m_ServerSetting = GetServerSetting (info);
		m_DataSetting = GetDataSetting (info);
		m_UserSetting = GetUserSetting (info);
	}

	//取得伺服器的設定檔
	private VELDAVELServerSetting GetServerSetting(string str)
	{
		VELDAVELServerSetting result = new VELDAVELServerSetting();
		XmlDocument xmlDoc = new XmlDocument ();
		// Clearing XmlResolver stops LoadXml from fetching external DTDs or entities.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(str);
		
		XmlNode node = xmlDoc.SelectSingleNode("descendant::ServerSetting");
		// Each element read here is required: a missing one makes SelectSingleNode return null and
		// the chained InnerText throw, and int.Parse throws on non-numeric text.
		result.ServerURL = node.SelectSingleNode("descendant::ServerURL").InnerText;
		result.ServerPort = int.Parse(node.SelectSingleNode("descendant::ServerPort").InnerText);
		result.Delay = int.Parse(node.SelectSingleNode("descendant::Delay").InnerText);
		result.Connect = int.Parse(node.SelectSingleNode("descendant::Connect").InnerText);
		result.WorldID = int.Parse( node.SelectSingleNode("descendant::WorldID").InnerText);
		// A WorldID of 0 becomes 1, so a WorldID element holding 0 yields world 1; other values,
		// negatives included, are kept.
		if (result.WorldID==0)
		{
			result.WorldID =1;
		}
		Debug.Log ("ServerURL:" + result.ServerURL + " Port:" + result.ServerPort+ " WorldID:" + result.WorldID);
		return result;
	}

	//取得資料設定檔
	private DataSetting GetDataSetting(string str)
	{
		DataSetting result= new DataSetting ();
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(str);
		
		XmlNode node = xmlDoc.SelectSingleNode("descendant::DataSetting");
		result.DBF_URL = node.SelectSingleNode("descendant::DBF").InnerText;
		result.Language_URL = node.SelectSingleNode("descendant::Language").InnerText;
		// Assertbundles is optional; when it is absent, Assertbundles_URL keeps its default value.
		XmlNode assertbundles_node = node.SelectSingleNode("descendant::Assertbundles");
		if (assertbundles_node != null) {
			result.Assertbundles_URL = assertbundles_node.InnerText;
		}

		return result;
	}

	//取得使用者設定檔
	private UserSetting GetUserSetting(string str)
	{
		UserSetting result= new UserSetting ();
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(str);

		XmlNode node = xmlDoc.SelectSingleNode("descendant::UserSetting");
		result.AccountName = node.SelectSingleNode("descendant::AccountName").InnerText;
		result.Password = node.SelectSingleNode("descendant::Password").InnerText;
		return result;
	}

	//轉換模板設定
	private Dictionary<string,VELDAVELTemplateSetting> covertTemplateSetting(string str)
	{
		Dictionary<string,VELDAVELTemplateSetting> templateSettings = new Dictionary<string, VELDAVELTemplateSetting>();
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(str);
		
		XmlNodeList nodes = xmlDoc.SelectNodes("descendant::template");
		for (int i = 0; i <nodes.Count; i++) {
			VELDAVELTemplateSetting templateSetting;
			templateSetting.name = nodes.Item(i).SelectSingleNode("descendant::name").InnerText;
			templateSetting.path = nodes.Item(i).SelectSingleNode("descendant::path").InnerText;
			
			templateSettings.Add(templateSetting.name,templateSetting);
		}
		return templateSettings;
	}
}
