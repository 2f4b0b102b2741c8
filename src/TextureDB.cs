/*
 * Builds the name-keyed registry of texture records from the GameDataDB texture table when the
 * database is initialised. The packing info decides, through CreateResource, whether each record
 * becomes a Texture_Resource or a Texture_AssetBundle.
 */
using UnityEngine;

public class TextureDB : TResourceDB<ITexture>
{
    private bool m_bInResource;
    private int m_ResourcePackTime;

    public TextureDB() { }
    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (!base.InitDB(RType))
            return false;

        // Must run before the loop, because AddResource passes these two fields to CreateResource.
        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Texture, ref m_bInResource, ref m_ResourcePackTime);

        // Rewinds the table cursor; the loop then reads exactly GetDataSize records in order.
        GameDataDB.TextureDB.ResetByOrder();
        int iDataSize = GameDataDB.TextureDB.GetDataSize();

        for (int i = 0; i < iDataSize; i++)
        {
            S_Texture_Tmp pSTR = GameDataDB.TextureDB.GetDataByOrder();
            if (pSTR == null)
                continue;

            string TextureName;
            TextureName = pSTR.TextureName;

            if (TextureName == null)
                continue;

            AddResource(RType, TextureName);
        }

        return true;
    }
    public override void ResetDB()
    {
        base.ResetDB();
    }

    private void AddResource(ENUM_ResourceType RType, string textureName)
    {
        // Rejects null, empty and the literal text "null" as names.
        if (textureName == null || textureName.Length == 0 || textureName == "null")
            return;

        //參數檢查
        if (m_DB.ContainsKey(textureName))
            return;
        //檢查被成功CreateResource過，就不再重複建立
        ITexture pTexture = CreateResource<ITexture, Texture_Resource, Texture_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, textureName);

        if (pTexture != null)
        {
            m_DB.Add(textureName, pTexture);
        }
        else
        {
            // A failed creation is only logged, so that name stays absent and lookups for it
            // return null.
            Debug.LogWarning("TextureDB:無法將[ " + textureName + "]加入資源庫");
        }
    }

    /// <summary>
    /// Release所有在AssetBundle中的資源
    /// </summary>
    public override void ReleaseAssetBundle()
    {
        // Only bundle-located records are released; Resources records keep their assets.
        foreach (IAssetElement pTexture in m_DB.Values)
        {
            if (pTexture.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
                pTexture.Release();
        }
    }

}
