/*
 * One decoration's template ID and its x, y position.
 */
using UnityEngine;
using System;

[Serializable]
public class S_DecoData{
    public int tmpID;
    public int x;
    public int y;
}
