/*
 * Looks up a character entry by name in the resource manager's Character database and returns its
 * GameObject asset, or null. A Resource-located entry with no asset gets Resource_IsLoaded called
 * before the asset is read again. An AssetBundle-located entry with no asset returns null at once.
 */
using UnityEngine;

/// <summary>
/// 集中Character Generator的所有介面
/// </summary>
public static class CharacterGenerator
{
    public static GameObject GetCharacter(string characterResourceName)
    {
        if (characterResourceName == null || characterResourceName.Length == 0) { return null; }

        ICharacter CharacterAsset;

        CharacterAsset = ResourceMgr.GetResource<ICharacter>(ENUM_GameResourceType.Character, new ResourceQuery(characterResourceName));
        if (CharacterAsset == null) { 
            Debug.LogWarning("資料庫中沒有["+characterResourceName+"]料件"); 
            return null; 
        }
        if (CharacterAsset.GetGameObjectAsset() == null)
        {
            ENUM_AssetLocation emAssetLocation = CharacterAsset.GetAssetLocation();
            switch (emAssetLocation)
            {
                case ENUM_AssetLocation.Resource:
                    CharacterAsset.Resource_IsLoaded();
                    break;
                case ENUM_AssetLocation.AssetBundle:
                    return null;
            }
        }

        // The asset is read again after the location check. If it is still null, the failure is
        // logged and null is returned.
        GameObject go = CharacterAsset.GetGameObjectAsset();
        if (go == null)
        {
            Debug.LogWarning("資料庫中[" + characterResourceName + "]料件,無法產生Character");
            return null;
        }

        return go;
    }    
}
