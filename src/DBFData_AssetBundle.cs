/*
 * Defines the DBF resource category and its two asset variants, which share a TDataAsset base
 * typed to TextAsset and the resource name "dbf". Each constructor sets only the asset location
 * and debug class name. The Resource variant also overrides SetName to store the name and build
 * its asset path under Assetbundles/DBF/.
 */
using UnityEngine;

public class GameResourceType_DBF : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.DBF;
}

public abstract class IDBFTextAsset : TDataAsset<GameResourceType_DBF, TextAsset>
{
    public override string GetGameResourceName()
    {
        return "dbf";
    }
}

public class DBFTextAsset_AssetBundle : IDBFTextAsset
{
    public DBFTextAsset_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName = "DBFTextAsset_AssetBundle";
    }
}

public class DBFTextAsset_Resource : IDBFTextAsset
{
    public DBFTextAsset_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName = "DBFTextAsset_Resource";
    }

    static string DBF_Path = string.Empty;

    public override void SetName(string Name)
    {
        m_Name = Name;

        if (DBF_Path.Length == 0)
        {
            if ((C_ResourceControl.NowOperatorType == "My") ||
                (C_ResourceControl.NowOperatorType == "TEST"))
            {
                DBF_Path = "DBF";
            }
            else
            {
                DBF_Path = "DBF_" + C_ResourceControl.NowOperatorType;
            }
        }

        // The path comes from the stored name alone: for example, the name Skill gives
        // Assetbundles/DBF/Skill.
        m_GameObjectAssetPath = "Assetbundles/DBF/" + m_Name;


    }

}
