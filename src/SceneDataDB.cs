/*
 * Builds the scene database from seven fixed scene names and releases bundle-based scene entries
 * on request. Each name goes through AddResource, which skips empty or already-present names and
 * logs a warning when CreateResource returns null.
 */
using UnityEngine;

public class SceneDataDB : TResourceDB<ISceneData>
{
    private bool m_bInResource = false;
    private int m_ResourcePackTime = 0;


    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (!base.InitDB(RType)) { return false; }

        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Scene, ref m_bInResource, ref m_ResourcePackTime);

        // Every scene is added with ENUM_ResourceType.Developer, not the RType passed to InitDB.
        // The Scene packing info read just above still supplies the in-resource flag and pack
        // time.
        AddResource(ENUM_ResourceType.Developer, "Start");
        AddResource(ENUM_ResourceType.Developer, "Loading");
        AddResource(ENUM_ResourceType.Developer, "Login");
        AddResource(ENUM_ResourceType.Developer, "Main");
        AddResource(ENUM_ResourceType.Developer, "Disconnect");
        AddResource(ENUM_ResourceType.Developer, "Fight");
        AddResource(ENUM_ResourceType.Developer, "Transfer");

        return true;
    }


    private void AddResource(ENUM_ResourceType RType, string SceneName)
    {
        if (SceneName == null || SceneName.Length == 0)
        { return; }

        if (m_DB.ContainsKey(SceneName))
        { return; }

        ISceneData InstObj;

        InstObj = CreateResource<ISceneData, SceneData_Resource, SceneData_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, SceneName);

        if(InstObj != null)
        {
            m_DB.Add(SceneName, InstObj);
        }
        else
        {
            Debug.LogWarning("SceneDataDB:無法將[" + SceneName + "]加入資源庫");
        }

    }

    public override void ReleaseAssetBundle()
    {
        foreach (IAssetElement Data in m_DB.Values)
        {
            // Resource entries are left alone; only AssetBundle entries get Release.
            if (Data.GetAssetLocation() != ENUM_AssetLocation.AssetBundle) { continue; }

            Data.Release();
        }
    }

}
