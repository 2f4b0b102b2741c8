/*
 * Defines the Scene resource category and two scene variants, each with a loaded check and a
 * progress value. The AssetBundle variant looks up bundle info from the lower-cased name and
 * reports the loader's download state and WWW progress. The Resource variant uses the scene name
 * as its path and always reports loaded with full progress.
 */
using UnityEngine;

public class GameResourceType_Scene : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Scene;
}

public abstract class ISceneData : TDataAsset<GameResourceType_Scene, GameObject>
{
    public override string GetGameResourceName()
    {
        return "scenes";
    }
    public abstract bool IsLoaded();
    public abstract float GetProgress();

}

public class SceneData_AssetBundle : ISceneData
{
    public SceneData_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;

        m_DebugClassName = "SceneData_AssetBundle";
    }

    /// <summary>
    /// The stored name keeps its case, but bundle info is looked up with the lower-cased name: for
    /// example, Loading becomes loading.
    /// </summary>
    public override void SetName(string Name)
    {
        m_Name = Name;

        //小寫
        GetAssetBundleInfo_FromResourcePath(Name.ToLower(), m_DebugClassName, 1);// Loading.unity
    }

    public override bool IsLoaded()
    {
        if (!CheckAssetPath(m_DebugClassName)) { return false; }

        return m_AssetBundleLoader.GetDownLoadScene_ByIAssetElement(this);
    }

    public override float GetProgress()
    {
        // The WWW is looked up by the stored name. When none exists, progress reads 0.
        WWW www = m_AssetBundleLoader.GetWWW(m_Name);
        if (www != null)
        {
            return www.progress;
        }
        return 0.0f;
    }

    
}

public class SceneData_Resource : ISceneData
{
    public SceneData_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;

        m_DebugClassName = "SceneData_Resource";

        m_ResourceRoot = "";
    }

    public override void SetName(string Name)
    {
        m_Name = Name;

        m_GameObjectAssetPath = Name;
    }

    public override bool IsLoaded()
    {
        return true;
    }

    public override float GetProgress()
    {
        return 1.0f;
    }
}
