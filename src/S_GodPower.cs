/*
 * One production record: level, current and waiting counts, order index, and creation and upgrade
 * times.
 */
using UnityEngine;
using System;
using MsgPack.Serialization;

[Serializable]
public class S_GodPower
{
    public int lv;                  //神獸植物的等級
    public int nowCount;            //神獸植物的數量
    public int waitCount;           //等待生產的數量
    public int createOrder;         //生產的序號，神獸植物: 0，進化的神獸植物 1~8
    public DateTime createTime;     //創造的時間
    public DateTime upgradeTime;    //升等時間
};
