/*
 * Builds the language text database with two fixed entries, Client_TC and Client_EN, each created
 * as a Resource or AssetBundle entry from the Language packing info. ReleaseAssetBundle releases
 * only the bundle-based entries. The packing info must be read before AddResource runs, because
 * AddResource passes the stored flag and pack time to CreateResource.
 */
using UnityEngine;

public class LanguageTextDB : TResourceDB<ILanguageText>
{
    private bool m_bInResource = false;
    private int m_ResourcePackTime = 0;


    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (!base.InitDB(RType)) { return false; }

        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Language, ref m_bInResource, ref m_ResourcePackTime);

        AddResource(RType, "Client_TC");
        AddResource(RType, "Client_EN");

        return true;
    }

    public override void ResetDB()
    {
        base.ResetDB();
    }

    private void AddResource(ENUM_ResourceType RType, string LanguageName)
    {
        // Empty names and the literal string "null" are ignored. A name already in the database is
        // not added a second time.
        if (LanguageName == null || LanguageName.Length == 0 || LanguageName == "null")
        { return; }

        if (m_DB.ContainsKey(LanguageName))
        { return; }


        ILanguageText InstObj;

        InstObj = CreateResource<ILanguageText, LanguageText_Resource, LanguageText_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, LanguageName);

        if (InstObj != null)
        {
            if (InstObj is LanguageText_AssetBundle)
            {
                InstObj.SetNeedDownLoadFromServer(false);//一開始就判斷,通常不用重新去server下載
            }
            m_DB.Add(LanguageName, InstObj);
        }
        else
        {
            Debug.LogWarning("LanguageTextDB:無法將[" + LanguageName + "]加入資源庫");
        }
    }

    public override void ReleaseAssetBundle()
    {
        foreach (IAssetElement Data in m_DB.Values)
        {
            if (Data.GetAssetLocation() != ENUM_AssetLocation.AssetBundle) { continue; }

            Data.Release();
        }
    }


}
