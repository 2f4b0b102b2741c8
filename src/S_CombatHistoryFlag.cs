/*
 * Thirty-two bool flags on a combat record. The first five mark revenge, replay, from-revenge,
 * practice and shared replay, and the rest are spare. Init resets them all to false.
 */
using UnityEngine;
using System.Reflection;

public class S_CombatHistoryFlag{
    public bool Revenge;
    public bool Replay;
    public bool FromRevenge;
    public bool Practice;       // 練習戰
    public bool SharedReplay;   // 重播已分享到頻道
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
        // Reflection covers both named and spare fields without listing them. Every public field
        // here is bool, so SetValue with false succeeds for each. A new public field of another
        // type would make it throw.
        propertyInfos = this.GetType().GetFields();

        foreach (FieldInfo info in propertyInfos)
            info.SetValue(this, false);
    }
};
