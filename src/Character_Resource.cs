/// <summary>
/// Character asset that loads from Resources and sets the shared name prefix
/// "Assetbundles/Character/".
/// </summary>
public class Character_Resource :  ICharacter
{
	public Character_Resource()
	{
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName  = "Character_Resource";

        m_ResourceRoot            = "Assetbundles/Character/";
	}

}
