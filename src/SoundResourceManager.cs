using UnityEngine;
using System.Collections;

public class SoundResourceManager : MonoBehaviour {
    public IEnumerator PreLoadSound(string soundResourceName, SoundLoaded callback, int guid, int param)
    {
        AudioClip soundResource = SoundClipGenerator.GetClip(soundResourceName);
        if (soundResource != null)
        {
            if (callback != null)
            {
                callback(soundResourceName, soundResource, guid, param);
            }
            yield break;
        }

        ISoundClip soundAsset = ResourceMgr.GetResource<ISoundClip>(ENUM_GameResourceType.Sound, new ResourceQuery(soundResourceName));
        if (soundAsset == null)
        {
            Debug.LogWarning("資料庫中沒有[" + soundResourceName + "]料件.");
            yield break;
        }

        WWW www = WWW.LoadFromCacheOrDownload(soundAsset.GetAssetPath(), soundAsset.GetAssetVersionInt());
        yield return www;

        if (string.IsNullOrEmpty(www.error) == false)
        {
            // For this error, the coroutine waits one frame and calls GetClip again. It then
            // passes the result to the callback even if it is still null. Any other error is only
            // logged.
            if (www.error == "Cannot load cached AssetBundle. A file of the same name is already loaded from another AssetBundle.")
            {
                // retry once...
                yield return 1;
                soundResource = SoundClipGenerator.GetClip(soundResourceName);
                if (callback != null)
                {
                    callback(soundResourceName, soundResource, guid, param);
                }
                yield break;
            }
            Debug.LogWarning(soundResourceName + www.error);
            yield break;
        }
        soundAsset.SetGameObjectAsset(www.assetBundle.mainAsset as AudioClip);
        if (callback != null)
        {
            callback(soundResourceName, www.assetBundle.mainAsset as AudioClip, guid, param);
        }
        // Unload(false) drops the bundle file but keeps the loaded AudioClip, which stays set on
        // the entry for later GetClip calls.
        www.assetBundle.Unload(false);
        www.Dispose();
    }

    public delegate void SoundLoaded(string soundResourceName, AudioClip soundResource, int guid, int param);

    public void PreLoadAllSound()
    {
        GameDataDB.SoundDB.ResetByOrder();
        for (int i = 0; i < GameDataDB.SoundDB.GetDataSize(); i++)
        {
            S_Sound_Tmp soundData = GameDataDB.SoundDB.GetDataByOrder();
            if (soundData == null)
                continue;
            StartCoroutine(PreLoadSound(soundData.SoundName, null, 0, 0));
        }
    }
}
