/// <summary>
/// Run once a loading scene (OnLoadingSceneData) is done.
/// </summary>
public delegate void SceneDataLoadCallback();
