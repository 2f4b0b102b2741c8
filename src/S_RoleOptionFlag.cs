/*
 * Thirty-two role-level bool flags, marked Serializable. Only the first three are named: server
 * change, PVP enabled and free newbie gacha. Init clears them all to false, which matters only
 * when an existing instance is reused.
 */
using UnityEngine;
using System.Reflection;
using System;

[Serializable]
public class S_RoleOptionFlag
{
    public bool ChangeServer;
    public bool PvpEnable;
    public bool CanGachaNewbieFree;
    public bool option_4;
    public bool option_5;
    public bool option_6;
    public bool option_7;
    public bool option_8;
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;

    public void Init()
    {
        FieldInfo[] propertyInfos;
        // Fetches every public field by reflection so the named and spare flags are cleared alike.
        // All of them are bool, so each SetValue call with false succeeds. A public field of
        // another type would make it throw.
        propertyInfos = this.GetType().GetFields();

        foreach (FieldInfo info in propertyInfos)
            info.SetValue(this, false);
    }
}
