/// <summary>
/// Character asset whose constructor selects AssetBundle loading for TDataAsset.
/// </summary>
public class Character_AssetBundle : ICharacter
{
    public Character_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName  = "Character_AssetBundle";
    }
}
