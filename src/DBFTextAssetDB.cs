/*
 * Builds the DBF database from the file names in GameDataDB.DBInfos. Each file gets a Resource or
 * AssetBundle entry according to the current packing info, and ReleaseAssetBundle releases only
 * the bundle-based entries.
 */
using UnityEngine;

public class DBFTextAssetDB : TResourceDB<IDBFTextAsset>
{
    private bool m_bInResource = false;
    private int  m_ResourcePackTime = 0;


    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (!base.InitDB(RType)) { return false; }

        // Fills the in-resource flag and pack time by ref; both are handed to CreateResource for
        // every file below.
        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.DBF, ref m_bInResource, ref m_ResourcePackTime);

        foreach (S_GameDBInfo Info in GameDataDB.DBInfos)
        {
            // Infos with a null or empty file name are skipped, so they never get a key.
            if ((Info.FileName == null) || (Info.FileName.Length == 0))
            { continue; }

            IDBFTextAsset InstObj;


            InstObj = CreateResource<IDBFTextAsset, DBFTextAsset_Resource, DBFTextAsset_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, Info.FileName);

            if (InstObj != null)
            {
                if (InstObj is DBFTextAsset_AssetBundle)
                {
                    InstObj.SetNeedDownLoadFromServer(false);//一開始就判斷,通常不用重新去server下載
                }
                m_DB.Add(Info.FileName, InstObj);
            }
            else
            {
                Debug.LogWarning("DBFTextAssetDB:無法將[" + Info.FileName + "]加入資源庫");
            }
        }
        return true;
    }

    public override void ResetDB()
    {
        base.ResetDB();
    }


    public override void ReleaseAssetBundle()
    {
        foreach (IAssetElement Data in m_DB.Values)
        {
            // Resource entries keep their assets; only AssetBundle entries get Release.
            if (Data.GetAssetLocation() != ENUM_AssetLocation.AssetBundle) { continue; }

            Data.Release();
        }
    }


}
