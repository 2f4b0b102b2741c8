/*
 * One quest entry: which quest, how far along it is, and its state.
 */
using UnityEngine;

public class S_QuestData{
    public int tmpID;      //-1為未設定
    public int progress;   //任務進度 0 ~ questPreCount-1
    public ENUM_QuestState state;
}
