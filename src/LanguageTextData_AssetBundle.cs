/*
 * Defines the Language resource category and its two variants, both TextAsset data assets named
 * "language". Only the Resource variant sets a resource root, Assetbundles/Language/. The
 * AssetBundle variant sets just its location and debug name.
 */
using UnityEngine;

public class GameResourceType_Language : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Language;
}

public abstract class ILanguageText : TDataAsset<GameResourceType_Language, TextAsset>
{
    public override string GetGameResourceName()
    {
        return "language";
    }
}

public class LanguageText_AssetBundle : ILanguageText
{
    public LanguageText_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName = "LanguageText_AssetBundle";
    }
}

public class LanguageText_Resource : ILanguageText
{
    public LanguageText_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName = "LanguageText_Resource";

        m_ResourceRoot = "Assetbundles/Language/";
    }
}
