/*
 * Loads textures by name on demand and unloads them singly or by category. PreLoadTexture first
 * asks TextureGenerator for a texture that is already available. Failing that, it downloads or
 * reads from cache the record's AssetBundle through WWW, stores the main asset on the ITexture
 * record, and passes it to the callback. Unloading destroys the asset stored on the record.
 * Category unloading maps the enum to a two-character name prefix and scans the texture table for
 * matching names.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// 負責圖片尤其是顯示缺少或在玩到一半的過程中需要替換掉的圖片。
/// </summary>
public class BrabeRix : MonoBehaviour
{

    /// <summary>
    /// Receives the texture; PreLoadTexture skips it when the record is missing or the download
    /// fails with any other error.
    /// </summary>
    public delegate void TextureLoaded(Texture texture);
    /// <summary>
    /// 需要Texture類型TABLE
    /// </summary>
    public enum ENUM_TextureType
    {
        ENUM_TextureType_Advertisement = 0,  //廣告
        ENUM_TextureType_Scene,  			 //場景背景
        ENUM_TextureType_Itemmall,           //商城
        ENUM_TextureType_Character,          //角色圖片
        ENUM_TextureType_Summon,             //召喚圖片
        ENUM_TextureType_Event,              //BOSS關卡指示圖片
        ENUM_TextureType_Max,
    }

    private const string SameNameLoadedError = "Cannot load cached AssetBundle. A file of the same name is already loaded from another AssetBundle.";

    public void DoPreLoadTexture(string textureResourceName, TextureLoaded callback)
    {
        StartCoroutine(PreLoadTexture(textureResourceName, callback));
    }

    public IEnumerator PreLoadTexture(string textureResourceName, TextureLoaded callback)
    {
        // A texture that is already available is returned synchronously through the callback, with
        // no download.
        Texture textureResource = TextureGenerator.GetTexture(textureResourceName);
        if (textureResource != null)
        {
            if (callback != null)
                callback(textureResource);
            yield break;
        }

        ITexture textureAsset = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureResourceName));
        if (textureAsset == null)
        {
            Debug.LogWarning("資料庫中沒有[" + textureResourceName + "]料件.");
            yield break;
        }

        // The path and the integer version together select the cached bundle, so a higher version
        // number forces a fresh download.
        WWW www = WWW.LoadFromCacheOrDownload(textureAsset.GetAssetPath(), textureAsset.GetAssetVersionInt());
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            if (www.error == SameNameLoadedError)
            {
                // Waits one frame and then asks the registry again; the callback can receive null
                // if the other load has not stored its asset yet.
                yield return 1;
                textureResource = TextureGenerator.GetTexture(textureResourceName);
                if (callback != null)
                    callback(textureResource);
                yield break;
            }
            Debug.LogWarning(textureResourceName + www.error);
            yield break;
        }

        // Storing the main asset on the record lets later GetTexture calls find it without the
        // bundle.
        textureAsset.SetGameObjectAsset(www.assetBundle.mainAsset);
        if (callback != null)
            callback(www.assetBundle.mainAsset as Texture);

        // Unload(false) frees the bundle but keeps the loaded main asset, which the record now
        // holds, alive.
        www.assetBundle.Unload(false);
        www.Dispose();
    }

    public void UnLoadTexture(string textureResourceName)
    {
        // Only textures that GetTexture can return are unloaded; an AssetBundle texture that was
        // never loaded yields null and is skipped.
        Texture textureResource = TextureGenerator.GetTexture(textureResourceName);
        if (textureResource == null)
            return;

        ITexture textureAsset = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureResourceName));
        if (textureAsset == null)
            return;

        textureAsset.DestroyGameObjectAsset();
    }

    #region ENUM_TextureType 方法

    public void UnLoadTexture(ENUM_TextureType textureType)
    {
        // For Max or any unlisted value the prefix stays empty, which no two-character substring
        // can match, so nothing is unloaded.
        string prefix = string.Empty;
        switch (textureType)
        {
            case ENUM_TextureType.ENUM_TextureType_Advertisement:
                prefix = "A_";
                break;
            case ENUM_TextureType.ENUM_TextureType_Scene:
                prefix = "S_";
                break;
            case ENUM_TextureType.ENUM_TextureType_Itemmall:
                prefix = "I_";
                break;
            case ENUM_TextureType.ENUM_TextureType_Character:
                prefix = "C_";
                break;
            case ENUM_TextureType.ENUM_TextureType_Summon:
                prefix = "G_";
                break;
            case ENUM_TextureType.ENUM_TextureType_Event:
                prefix = "E_";
                break;
        }

        // Rewinds the table cursor so GetDataByOrder walks every record from the first.
        GameDataDB.TextureDB.ResetByOrder();
        int iDataSize = GameDataDB.TextureDB.GetDataSize();

        for (int i = 0; i < iDataSize; i++)
        {
            S_Texture_Tmp pSTR = GameDataDB.TextureDB.GetDataByOrder();
            if (pSTR == null)
                continue;

            string textureName = pSTR.TextureName;
            if (textureName == null)
                continue;

            // For example, with the Scene type a name like S_Sky starts with S_ and is unloaded,
            // while C_Hero is not.
            if (textureName.Length >= 2 && textureName.Substring(0, 2) == prefix)
                UnLoadTexture(textureName);
        }
    }

    #endregion
}
