/*
 * Groups a scene data entry with a load callback and a boolean flag.
 */
using UnityEngine;


public class OnLoadingSceneData
{
    public ISceneData SceneData;
    public SceneDataLoadCallback pCallBack;
    public bool IsDown;
}
