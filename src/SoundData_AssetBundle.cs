/*
 * Defines the Sound resource category and its AudioClip data asset variants, named "sound". The
 * Resource variant is rooted at Assetbundles/Sound/; the AssetBundle variant sets only its
 * location and debug name.
 */
using UnityEngine;

public class GameResourceType_Sound : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Sound;
}

public abstract class ISoundClip : TDataAsset<GameResourceType_Sound, AudioClip>
{
    public override string GetGameResourceName()
    {
        return "sound";
    }

    /// <summary>
    /// Returns the stored AudioClip itself rather than creating a new object, so callers get the
    /// clip held by the entry.
    /// </summary>
    public override UnityEngine.Object CreateGameObjectFromAssetAndRelease()
    {
        return GetGameObjectAsset();
    }

}

public class SoundClip_AssetBundle : ISoundClip
{
    public SoundClip_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName = "SoundClip_AssetBundle";
    }
}

public class SoundClip_Resource : ISoundClip
{
    public SoundClip_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName = "SoundClip_Resource";
        m_ResourceRoot = "Assetbundles/Sound/";
    }
}
