/*
 * One inventory stack: item ID, creation time, remaining count and cooldown.
 */
using UnityEngine;
using System;

public class S_ItemData{
    public uint itemDBFID;
    public DateTime createTime;      //創建時間
    public int count;           //剩餘數量
    public int coolDown;      //冷卻時間,在資料庫用增加時間來計算
}
