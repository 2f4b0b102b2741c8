/*
 * Returns the TextAsset for a named language entry. It returns null without a log when the entry
 * exists but is not loaded, and null with a warning when the entry is missing or yields no
 * TextAsset.
 */
using UnityEngine;

/// <summary>
/// 集中Language Generator的所有介面
/// </summary>
public static class LanguageTextGenerator {
    public static TextAsset GetText(string Name)
    {
        if (Name == null || Name.Length == 0) { return null; }

        ILanguageText LanguageTextAsset;

        LanguageTextAsset = ResourceMgr.GetResource<ILanguageText>(ENUM_GameResourceType.Language, new ResourceQuery(Name));
        if (LanguageTextAsset == null) { 
            Debug.LogWarning("資料庫中沒有["+Name+"]料件"); 
            return null; 
        }

        if (!LanguageTextAsset.IsLoaded()) { return null; }

        TextAsset go = LanguageTextAsset.CreateGameObjectFromAssetAndRelease() as TextAsset;
        if (go == null)
        {
            Debug.LogWarning("資料庫中[" + Name + "]料件,無法產生TextAsset");
            return null;
        }

        return go;
    }
}
