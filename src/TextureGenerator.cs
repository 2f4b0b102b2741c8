/*
 * Looks up a texture by name synchronously and returns it, or null. A Resources record with no
 * asset gets Resource_IsLoaded before it is read again. An AssetBundle record with no asset
 * returns null, because its bundle must first be loaded asynchronously by BrabeRix.PreLoadTexture.
 */
using UnityEngine;


public static class TextureGenerator
{
    /// <summary>
    /// 取得圖片物件
    /// </summary>
    public static Texture GetTexture(string textureName)
    {

        if (textureName == null || textureName.Length == 0)
            return null;
        // 透過資料庫取得圖片
        ITexture pTexture = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureName));
        if (pTexture == null)
        {
            Debug.LogWarning("資料庫中沒有[" + textureName + "]料件");
            return null;
        }
        // 如果沒有未尾有可能不是AssetBundle中
        if (pTexture.GetGameObjectAsset() == null)
        {
            ENUM_AssetLocation emLocation = pTexture.GetAssetLocation();
            switch (emLocation)
            {
                case ENUM_AssetLocation.Resource:
                    pTexture.Resource_IsLoaded();
                    break;
                case ENUM_AssetLocation.AssetBundle:
                    // Returns without a warning, since an AssetBundle texture that is not yet
                    // loaded is an expected case.
                    return null;
            }
        }

        Texture tmp = pTexture.GetGameObjectAsset();
        // This is reached when the Resources load still left no asset.
        if (tmp == null)
        {
            Debug.LogWarning("資料庫中[" + textureName + "]料件,無法產生Texture");
            return null;
        }
        return tmp;
    }
}
