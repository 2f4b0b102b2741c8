using UnityEngine;

/// <summary>
/// Result of Project2App.LoadTextureURL: (true, texture) on success, (false, null) on failure.
/// </summary>
public delegate void LoadTextureUrlDone(bool bSuccess, Texture pTexture);
