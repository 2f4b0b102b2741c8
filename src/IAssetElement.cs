/*
 * Holds the base data for one loadable asset: its name, path, version, location (Resources or
 * AssetBundle) and a flag marking it for server download. The virtual members only log a warning
 * and return a default, so subclasses supply naming, loading, instantiation and release. For
 * bundle assets, a subclass's SetName calls GetAssetBundleInfo_FromResourcePath. That method gets
 * the path and version from ResourceWebPathMgr, then compares the version with the one stored in
 * PlayerPrefs to set the flag.
 */
using System;
using UnityEngine;


/**
 * 本物件為資源體的資料化最根本的基底類別。
 * 一般所謂的資源必定會有:代號、檔案路徑
 */
public class IAssetElement
{
    protected string           m_Name;
    protected string           m_GameObjectAssetPath;
    /// <summary>
    /// Version from ResourceWebPathMgr, compared with PlayerPrefs and with the pack time when the
    /// asset class is chosen.
    /// </summary>
    protected  int             m_GameObjectAssetVersion;
    protected bool             m_bDownLoadFromServer = false;  // 此物件的資源是否要立刻從伺服器下載
    protected ENUM_AssetLocation m_emAssetLocation;  // 此物件的資源是要下在AssetBundle跟Resource

    public virtual void SetName( string Name  )   {               Debug.LogWarning("IAssetElement的子類型沒有實作SetName"  );                  }
    public virtual string GetGameResourceName( )  {  Debug.LogWarning("IAssetElement的子類型沒有實作GetGameResourceName"  ); return String.Empty; }
    public virtual bool IsLoaded()                {  Debug.LogWarning("IAssetElement的子類型沒有實作IsLoaded"  );          return false;          }
    public virtual UnityEngine.Object CreateGameObjectFromAssetAndRelease()   {  Debug.LogWarning("IAssetElement的子類型沒有實作CreateGameObjectFromAssetAndRelease"  );  return null; }
    public virtual void Release( )                {  Debug.LogWarning("IAssetElement的子類型沒有實作Release"  );           }

    public string   GetName()                { return m_Name; }

    public  int     GetAssetVersionInt()     {  return m_GameObjectAssetVersion;       }
    public string   GetAssetPath()           {  return m_GameObjectAssetPath;          }
    public virtual ENUM_AssetLocation GetAssetLocation()  {  return m_emAssetLocation; }

    public bool     NeedDownLoadFromServer() { return m_bDownLoadFromServer; }
    public void     SetNeedDownLoadFromServer( bool bValue) { m_bDownLoadFromServer = bValue; }


    //============================================================
    //   下面的函式只可以給上述父類別的子類別(ex:物件、超連結)使用
    //============================================================
    protected void    GetAssetBundleInfo_FromResourcePath(string  Name, string DebugInfo , int Type = 0 )
    {
        // Type有0,1兩種
        // 0:為.assetbundle
        // 1:為.unity3d

        // 在開發時我“都“用小寫為主
        Name = Name.ToLower();

        // 由於上述兩個附檔名的不同，所以要把附檔名加上去
        if ( Type == 0 )
        {
            // Builds the bundle filename from Name before the lookup: "Hero" with Type 0 becomes
            // "hero.assetbundle", and any nonzero Type gives "hero.unity3d". Only this local copy
            // is lowercased, so the caller's m_Name keeps its case.
            Name += ".assetbundle";
        }else
        {
            Name += ".unity3d";
        }     

        // Virtual call, so the subclass's group name (for characters, "character") is what
        // ResourceWebPathMgr is asked about.
        string ResourceName = GetGameResourceName();
        // 依照GetGameResourceName所來的值和AssetBundle的Name(Filename) 所發展的值來跟
        // ResourceWebPathMgr詢問路徑
        m_GameObjectAssetPath   = ResourceWebPathMgr.GetPath( ResourceName , Name );
        m_GameObjectAssetVersion = ResourceWebPathMgr.GetVersionInt( ResourceName , Name );

        // 若前問題傳回來的路徑錯誤會給出警告
        if ( m_GameObjectAssetPath == null || m_GameObjectAssetPath.Length == 0 )
            Debug.LogWarning("在" + DebugInfo + "中無法取得[" + Name+"]"+"在ResourceWebPathMgr資源["+ResourceName+"]中對應的目錄" );


        // 資源更新的重點
        {
            // Must run after path and version are filled, since PlayerPrefs is keyed by the path
            // and compared against the version.
            CheckReloadFromServer();
        }
    }

    // 檢查有沒有資源網址 
    protected bool CheckAssetPath(string DebugInfo)
    {
        // A null or empty path means there is nowhere to fetch the asset from, so bundle loading
        // reports it as not loaded.
        if ( m_GameObjectAssetPath == null || m_GameObjectAssetPath.Length == 0 )
        {
            Debug.LogWarning(DebugInfo + ".IsLoad->資源["+m_Name+"]沒有對應的網路位址" );
            return false;
        }
        return true;
    }


    /**
      * 本函式會去判斷PlayerPrefs有沒有該資源的Log，如果沒有的話，他就會啟動下載程式，把檔案下回來。
      * 反之則比對版本，版本一樣則不會下載，反之則下載。
 */
    private void CheckReloadFromServer()
    {
        // PlayerPrefs keeps the last known version per path, 0 when absent. Stored 0 with version
        // 3 flags silently, stored 2 with version 3 logs and flags, and stored 3 or more leaves
        // the flag alone.
        int  orinInt = PlayerPrefs.GetInt( m_GameObjectAssetPath , 0  );
        if ( orinInt < m_GameObjectAssetVersion )
        {
            if ( orinInt > 0)
            {
                Debug.Log("資源[" + m_GameObjectAssetPath + "]需重新下載version[" + m_GameObjectAssetVersion + "]");
            }
            // 代表該下資源體了
            SetNeedDownLoadFromServer( true );
        }
    }
}
