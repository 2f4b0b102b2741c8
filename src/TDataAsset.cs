/*
 * Holds one Unity object of type T and switches on m_emAssetLocation between Resources loading and
 * a shared AssetBundleLoader. Subclass constructors set the location, and SetName must be called
 * afterwards because it dispatches on it. Resource naming builds the path from m_ResourceRoot,
 * while bundle naming looks up path and version. IsLoaded loads or fetches the object on demand
 * and caches it; CreateGameObjectFromAssetAndRelease then instantiates a copy and drops the cached
 * object. The GameObjectCache members let outside code set or destroy the cached object directly.
 */
using System;
using UnityEngine;


/**
 * 本物件繼承自IAssetElement，用以描述一類的資料，如GameObject、TextAsset，...等
 */
public class TDataAsset<D ,T> : IAssetElement  where T : UnityEngine.Object  where D : IGameResourceType
{
    // 為了讓資源下在見容性，所以所有需要生成的GameObject都必需要跟AssetBundleLoader繫結
    protected T            m_GameObjectAsset;


    /// <summary>
    /// Field initializers run before the subclass constructor body, which can overwrite this label
    /// used in warnings.
    /// </summary>
    protected string       m_DebugClassName = "TDataAsset<T>";

    public   TDataAsset(){}


    //=================
    // 本型物件特有
    //================
    // AssetBundle加載器，需要加載AssetBundle的物件需與此物件綁在一起
    protected static AssetBundleLoader  m_AssetBundleLoader = new AssetBundleLoader();
    /// <summary>
    /// Also static per closed generic type, so a subclass constructor assigning it changes the
    /// prefix for every instance of that type.
    /// </summary>
    protected static string m_ResourceRoot = String.Empty;


    //=============
    // 重新定義虛擬函式
    //=============
    public override bool    IsLoaded()
    {
        // Not a pure check: both branches may load and cache the object as a side effect.
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                return Resource_IsLoaded();
            case ENUM_AssetLocation.AssetBundle:
                return AssetBundle_IsLoaded();
            default:
                Debug.LogWarning(m_DebugClassName +".IsLoaded:沒有針對[" + m_emAssetLocation+"]設計");
                break;
        }

        return false;
    }

    public override void    Release()
    {
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                Resource_Release();
                break;
            case ENUM_AssetLocation.AssetBundle:
                AssetBundle_Release();
                break;
            default:
                Debug.LogWarning(m_DebugClassName + ".IsLoaded:沒有針對[" + m_emAssetLocation + "]設計");
                break;
        }
    }

    public T GetGameObjectAsset()
    {
        return m_GameObjectAsset;
    }


    public override UnityEngine.Object CreateGameObjectFromAssetAndRelease()
    {
        if (m_GameObjectAsset == null)
        {
            Debug.LogWarning(m_DebugClassName + ".CreateGameObjectAssetAndRelease:資源還沒有取得");
            return null;
        }

        // 不ReleaseAsset會造成AssetBundle無法Unload，進而影響效能和Memory
        // Caution:"生成"一定要放在"釋放Release"之前，因為會判斷所IsLoaded.
        UnityEngine.Object GameObject = UnityEngine.Object.Instantiate(m_GameObjectAsset);
        // Release nulls m_GameObjectAsset, so the copy must be made first; the caller receives the
        // instance, not the cached asset.
        Release();

        return GameObject;
    }



    //======================
    // 為虛擬函式實作內部子函式
    //======================
    public override void SetName( string Name  )
    {
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                Resource_SetName(Name);
                break;
            case ENUM_AssetLocation.AssetBundle:
                AssetBundle_SetName(Name);
                break;
            default:
                Debug.LogWarning(m_DebugClassName +".SetName:設定Name["+Name +"]沒有針對[" + m_emAssetLocation+"]設計");
                break;
        }
    }

    //=======================================
    // From Resource專屬函式
    //=======================================
    // From Resource專屬函式:檔名規則固定，直接從Name推斷出檔名以直接讀取Resource物件
    protected void Resource_SetName(string Name)
    {
        m_Name                 = Name;
        // Example: root "Assetbundles/Character/" and name "Hero" give the Resources.Load path
        // "Assetbundles/Character/Hero".
        m_GameObjectAssetPath  = m_ResourceRoot + Name;
    }

    public bool Resource_IsLoaded()
    {
        if (m_GameObjectAsset != null)
        {
            return true;
        }

        // The as-cast yields null when the loaded object is not a T, which is then reported as
        // missing.
        m_GameObjectAsset = Resources.Load(m_GameObjectAssetPath) as T;

        if (m_GameObjectAsset == null)
        {
            Debug.LogWarning(m_DebugClassName + "指定的料件不存在:" + m_GameObjectAssetPath);
            return false;
        }

        return true;
    }

    protected void Resource_Release()
    {
        // 由於Resource形式是直接讀入記憶體的，所以Release時只需要把物件設成null即解開參考關照，等待GC執行CleanFunction.
        m_GameObjectAsset = null;
    }

    //=============================================
    //  檔案路徑放在AssetBundle時的專屬函式
    //=============================================
    public static void AddDataToAssetBundleLoader( string name , WWW www )
    {
        m_AssetBundleLoader.AddNewData_ForDownLoadSuccess( name , www);
    }

    // From Server專屬函式:檔名會是亂碼，需要透過ResourceWebPathMgr.cs中指定的資料表取得品名路徑和亂碼
    protected void AssetBundle_SetName(string  Name)
    {
        m_Name = Name;
        GetAssetBundleInfo_FromResourcePath(Name, m_DebugClassName);
    }

    protected bool AssetBundle_IsLoaded()
    {
        // 若是沒有StreamingAssetPath代表該資料沒有確定的下載管道，所以會被判定為下載失敗。
        if (!CheckAssetPath( m_DebugClassName))
        {
            return false;
        }

        if (m_GameObjectAsset == null)
         {
            // The loader is asked only when nothing is cached, so later calls return the held
            // object without a lookup.
            m_GameObjectAsset = m_AssetBundleLoader.GetDownLoadT_ByIAssetElement<T>(this);
         }

       if (m_GameObjectAsset != null)
       {
           return true;
       }

       return false;
    }

    protected void AssetBundle_Release()
    {
        // 這邊不直接Destroy的原因:待生成的物件有可能會被你拿來複製別的GameObject，導致iPhone出現卡卡ㄉ
        m_GameObjectAsset = null;

        // The loader is told which asset to release by the element's name.
        m_AssetBundleLoader.ReleaseAsset(GetName());
    }


#region GameObjectCache系統專屬函式
    // 設定本物件內的m_GameObjectAsset。
    public void SetGameObjectAsset(UnityEngine.Object myObject)
    {
        // The as-cast stores null if myObject is not a T.
        m_GameObjectAsset = myObject as T;
    }

    // 畫面上需要時即刻把資源物件從畫面上抽出來但INPUT代碼仰需保留的專用函式
    public void DestroyGameObjectAsset()
    {
        // 檔案放在Resource，代表系統一啟動就會把所有資源讀入記憶體，所以Destroy物件不會釋放資源。
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                break;
            case ENUM_AssetLocation.AssetBundle:
                // The true argument permits destroying an asset rather than only a scene instance;
                // Resource objects are just dereferenced.
                GameObject.DestroyImmediate(m_GameObjectAsset, true);
                break;
        }
        m_GameObjectAsset = null;
    }
#endregion
}
