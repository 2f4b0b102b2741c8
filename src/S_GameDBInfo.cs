/*
 * Holds a game database reference, its file name and a clear-data flag.
 */
using UnityEngine;
using MiniJSON;

public class S_GameDBInfo
{
    public I_GameDB pDB = null;
    public string FileName = null;
    public bool ClearData = false;
}
