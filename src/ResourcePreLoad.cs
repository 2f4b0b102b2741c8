/*
 * Keeps a static list of sound names for dungeon entry; preloading dungeon resources clears it and
 * logs its count.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ResourcePreLoad
{
    private static List<string> m_PreLoadSoundNames = new List<string>();
    
    /// <summary>
    /// 地下城進場 需載入特定資源
    /// </summary>
    public static void PreloadDungeonResource()
    {
        m_PreLoadSoundNames.Clear();
        Debug.Log("預載音效:" + m_PreLoadSoundNames.Count);
    }

    public static bool CheckPreLoadSuccess()
    {
        return false;
    }
}
