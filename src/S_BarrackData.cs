/*
 * Sixteen citizen GUID slots for the barrack, marked Serializable.
 */
using UnityEngine;
using System;

[Serializable]
public class S_BarrackData{
    public int[] citizenGUID = new int[16];

};
