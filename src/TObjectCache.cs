/*
 * Keeps one instantiated copy of each named asset, created from an IAssetElement on first request
 * and reused afterwards. Each new copy is parented under a root GameObject made on demand, whose
 * name tracks the cache name and counts. Clear empties the dictionary and destroys that root along
 * with its children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TObjectCache<T>  where T:UnityEngine.Object
{
    private Dictionary<string , T>  m_GameObjectCache = new Dictionary<string, T>();

    private string        m_Name;
    private GameObject    m_RootObj;
    private int           m_Count = 0;

    public TObjectCache(string  Name)
    {
        m_Name = Name;
    }

    public void Clear()
    {
        m_GameObjectCache.Clear();

        if ( m_RootObj != null)
        {
            GameObject.Destroy(m_RootObj);
        }

        m_RootObj = null;

        m_Count   = 0;
    }

    public T GetObjectFromCache(string Name  , IAssetElement pAsset, bool bShowNotLoadMessage = true)
    {
        T GameObj = null;

        if (m_GameObjectCache.ContainsKey(Name))
        {
            GameObj = m_GameObjectCache[Name];
        }
        else
        {
            // IsLoaded may trigger the load itself; instantiating then releases the element's own
            // reference to the asset.
            if (!pAsset.IsLoaded())
            {
                if (bShowNotLoadMessage)
                {
                    Debug.LogWarning("角色[" + pAsset.GetName() + "]還未載入");
                }
                return null;
            }

            GameObj = pAsset.CreateGameObjectFromAssetAndRelease() as T;
            if (GameObj == null)
            {
                Debug.LogWarning("資源[" + Name + "]無法載入");
                return null;
            }

            m_GameObjectCache.Add(Name, GameObj);

            AddRoot(GameObj as GameObject);
        }


        if (GameObj == null)
        {
            Debug.LogWarning("暫存器中無法取得[" + Name + "]的元件");
        }

        return GameObj;
    }


    public bool AddObjectToCache(string  Name  , IAssetElement pAsset)
    {
        // The load check precedes the cache check, so a cached name still returns false while its
        // asset is not loaded.
        if (!pAsset.IsLoaded())
        {
            return false;
        }

        if (m_GameObjectCache.ContainsKey(Name))
        {
            return true;
        }

        T GameObj = pAsset.CreateGameObjectFromAssetAndRelease() as T;
        if (GameObj == null)
        {
            Debug.LogWarning("資源[" + Name + "]無法產生 " );
            return false;
        }

        GameObject Obj = GameObj as GameObject;
        // Pre-cached copies are deactivated so they stay hidden until used.
        if ( Obj != null) Obj.SetActive(false);

        m_GameObjectCache.Add(Name, GameObj);

        AddRoot(GameObj as GameObject);

        return true;
    }

    public void AddRoot( GameObject NewObj )
    {
        if (NewObj == null) return;

        if (m_RootObj == null)
        {
           m_RootObj = new GameObject();
        }

        Vector3 Pos = NewObj.transform.localPosition;

        NewObj.transform.parent = m_RootObj.transform;
        NewObj.transform.localPosition = Vector3.zero;
        // Restores the old local offset, now relative to the root: a local position (1,2,0) stays
        // (1,2,0) under the root.
        NewObj.transform.localPosition += Pos;

        m_Count ++;

        // Example: cache "Char" after three AddRoot calls with two cached entries is named
        // "Char[3,2]"; m_Count counts AddRoot calls, so direct calls can push it above the cache
        // count.
        m_RootObj.gameObject.name = String.Format("{0}[{1},{2}]", m_Name ,  m_Count , m_GameObjectCache.Count);
    }
}
