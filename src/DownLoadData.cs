/*
 * Record of one WWW download: failure and success flags plus the resulting AssetBundle.
 */
using UnityEngine;


public class  DownLoadData
{
    public WWW  www;
    public bool bFaild     = false;
    public bool bSuccess   = false;
    public  AssetBundle  theAssetBundle = null;
};
