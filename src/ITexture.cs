/*
 * Texture records come in two kinds that differ only in where the asset lives: one in an
 * AssetBundle, the other in Resources under the Assetbundles/Texture/ root.
 */
using UnityEngine;

public abstract class ITexture : TDataAsset<GameResourceType_Texture, Texture>
{
    protected ITexture()
    {

    }

    public override string GetGameResourceName()
    {
        // Every texture record reports the same fixed resource name.
        return "texture";
    }
}

/// <summary>
/// AssetBundle圖片資料
/// </summary>
public class Texture_AssetBundle : ITexture
{
    public Texture_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName = "Texture_AssetBundle";
    }
}
/// <summary>
/// Resource圖片資料
/// </summary>
public class Texture_Resource : ITexture
{
    public Texture_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName = "Texture_Resource";
        m_ResourceRoot = "Assetbundles/Texture/";
    }
}
