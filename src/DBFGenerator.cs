/*
 * Fetches a DBF entry by name from the resource manager and returns its TextAsset. It logs an
 * error and returns null when the entry is missing or not loaded.
 */
using UnityEngine;

/// <summary>
/// 集中DBF Generator的所有介面
/// </summary>
public static class DBFGenerator {
    public static TextAsset GetTextAsset(string DBFName)
    {
        if (DBFName == null || DBFName.Length == 0) { return null; }

        IDBFTextAsset DBFAsset;

        DBFAsset = ResourceMgr.GetResource<IDBFTextAsset>(ENUM_GameResourceType.DBF, new ResourceQuery(DBFName));
        if (DBFAsset == null || !DBFAsset.IsLoaded() ) { 
            Debug.LogError("無法載入遊戲資料庫["+DBFName+"]"); 
            return null; 
        }

        if (!DBFAsset.IsLoaded()) { return null; }

        // The result of CreateGameObjectFromAssetAndRelease is cast with as, so any other type
        // becomes null.
        TextAsset go = DBFAsset.CreateGameObjectFromAssetAndRelease() as TextAsset;
        if (go == null)
        {
            Debug.LogWarning("資料庫中[" + DBFName + "]料件,無法產生TextAsset");
            return null;
        }

        return go;
    }
}
