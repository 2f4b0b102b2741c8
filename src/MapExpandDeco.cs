/*
 * Holds a serializable array of GameObjects, with no behavior of its own.
 */
using System;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 延伸部位裝潢
/// </summary>
[Serializable]
public class MapExpandDeco {
    public GameObject[] element;
}
