/*
 * Defines the resource database contract: initialise, reset, look up an element by query ID, and
 * collect elements that need a server download or preloading. IResourceDB also holds generic
 * helpers that decide, per entry, whether the Resources-backed class R or the bundle-backed class
 * A is created. TResourceDB keeps elements in a dictionary keyed by ID. InitDB must run before
 * lookups, and ResetDB drops the dictionary so InitDB can build a new one.
 */
using System.Collections.Generic;
using UnityEngine;

/**
  * 如果某類型的所管理的資源有顯著差異，那可以將它獨立出來製作一個查詢物件來做資料查詢
 */
public class ResourceQuery
{
	/// <summary>
	/// Lookup key; GetResource rejects a null ID with a warning.
	/// </summary>
	public  string  ID;
    public ResourceQuery() { }
    public ResourceQuery( string ID) { this.ID = ID; }
}

public abstract class IResourceDB
{
    public abstract bool          InitDB(  ENUM_ResourceType RType );
    public abstract void          ResetDB();
    // 查詢:依照物件名稱來查
    public abstract IAssetElement GetResource( ResourceQuery Query ) ;

    // 取得需要重新下載的所有資源
    public abstract void GetNeedReDownLoadAsset(List<IAssetElement> pList);

    /// <summary>
    /// 取得需要在開始遊戲前預先下載的資源
    /// </summary>
    /// <param name="pList">需要為其加入此名單的清單</param>
    public abstract void GetPreLoadAsset(List<IAssetElement> pList);


    /// <summary>
    /// 取得需要在開始遊戲前預先下載的資源大小
    /// </summary>
    public abstract int GetPreLoadAssetSize();

    public virtual void ReleaseAssetBundle()
    {
        Debug.LogWarning("子類叨別沒有實作");
    }


    /**
          這種函式為什麼不設計類別函式呢?因為，只有資料庫知到要設計那些T。 
    */
    public T  CreateResource<T , R , A >( ENUM_ResourceType RType, bool bInResource , int ResourcePackTime, string ResourceName)  where T : IAssetElement where R : IAssetElement, new()  where A : IAssetElement, new()
    {
        // Resource type always yields R. Otherwise an A is built and named first; it is kept when
        // bInResource is false or its version is newer than ResourcePackTime, else R is used.
        // Example: version 5 with pack time 3 returns A, and version 3 with pack time 3 returns R.
        bool bReturn = false;
        // 判斷所設定的資源類型。

        // 資源類型設定為打包在Resource
        if (RType == ENUM_ResourceType.Resource)
        {
           bReturn = true;
        }
        else
        {
           // 資源類型設定為打包在AssetBundle

            var TempAssert = new A();
            // Naming comes before the version check because SetName is what fills the version.
            TempAssert.SetName(ResourceName);
            // 呼叫此物件時會有兩種狀況
            // 1:一定成功
            //  1.1 打包在Resource
            //  1.2 資源類型設定為打包在AssetBundle，但資源在打包當時直接打包在pak裡面(ResourcePackTime不為0)
            // 2:有可能要符合某些條件才可以。亦即有其他機制判斷此類型的資源需不需要到Server抓資源
            if (!bInResource)
            {
               return TempAssert as T;
            }

            if (TempAssert.GetAssetVersionInt() > ResourcePackTime)
            {
                return TempAssert as T;
            }

            bReturn = true;
        }

        if (bReturn)
        {
            var TempAssert = new R();
            TempAssert.SetName(ResourceName);
            return TempAssert as T;
        }
 
        return null;
    }

    public void AddResource<T , R , A>( ENUM_ResourceType RType,string  ID , Dictionary<string, T> ResourceDB )  where T : IAssetElement where R : IAssetElement, new()  where A : IAssetElement, new()
    {
        // No version check here: every non-Resource type gets A. Dictionary.Add throws on a
        // duplicate ID.
        if ( RType == ENUM_ResourceType.Resource)
        {
            var TempAssert = new R();
            TempAssert.SetName(ID);
            ResourceDB.Add( ID , TempAssert as T );
            return;
        }

        {
            var TempAssert = new A();
            TempAssert.SetName(ID);
            ResourceDB.Add( ID , TempAssert as T );
            return;
        }

    }

}



public abstract class TResourceDB<T>  : IResourceDB  where T : IAssetElement 
{
    // key為資源的名稱，名稱僅可以設定一種Type
    protected Dictionary<string, T> m_DB;

	protected TResourceDB()
	{
		
	}

    public override bool InitDB(  ENUM_ResourceType RType )
    {
        // A second InitDB without ResetDB returns false and keeps the existing entries.
        if ( m_DB != null ) return false;

        m_DB = new Dictionary<string, T>();
        return true;
    }

    public override void ResetDB()
    {
        if (m_DB != null)
        {
            m_DB.Clear();
            // Setting null, not only clearing, is what lets the next InitDB succeed.
            m_DB = null;
        }
    }

    public override IAssetElement GetResource( ResourceQuery Query )
    {
        if ( m_DB == null )
        {
         	Debug.LogWarning("GetResource:資源的DB沒有被初始過");
            return null;
        }

        if ( Query == null)     
         {
             Debug.LogWarning("查詢條件是空的");
             return null;
         }

         if ( Query.ID == null)  
         {
             Debug.LogWarning("查詢條件的ID是空的");
             return null;
         }

        // An unknown ID returns null without a warning, unlike the other failure cases.
        if (m_DB.ContainsKey(Query.ID))
        {
            return m_DB[Query.ID] as IAssetElement;
        }

        return null;
    }

    public override void GetNeedReDownLoadAsset(List<IAssetElement> pList)
    {
        if (m_DB == null)
        {
            Debug.LogWarning("GetNeedReDownLoadAsset:資源的DB沒有被初始過");
            return;
        }

        foreach (IAssetElement pAsset in m_DB.Values)
        {
            if (pAsset.NeedDownLoadFromServer())
            {
                // Appends to the caller's list without clearing it, so several databases can fill
                // one list.
                pList.Add(pAsset);
            }
        }
    }



    public override void GetPreLoadAsset(List<IAssetElement> pList)
    {
        foreach (IAssetElement pAsset in m_DB.Values)
        {
            // Every AssetBundle-located element is listed, whether or not it is flagged for
            // download.
            if (pAsset.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
            {
                pList.Add(pAsset);
            }
        }
    }

    public override int GetPreLoadAssetSize()
    {
        int iReturn = 0;
        foreach (IAssetElement pAsset in m_DB.Values)
        {
            if (pAsset.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
            {
                // Counts elements, not bytes, using the same test as GetPreLoadAsset so the two
                // agree.
                iReturn ++;
            }
        }

        return iReturn;
    }




}
