/*
 * Profile record for one role. It holds the name, login, reset and cooldown times, currencies and
 * points, PVE and PVP levels and experience, tutorial and gacha progress, resource caps and option
 * flags. All members are plain public fields and the class is marked Serializable. The nested flag
 * object and the three fixed-size arrays are created with the instance, so they are never null on
 * a new record. Only roleName gets an explicit start value. The DateTime fields start at
 * DateTime.MinValue and the numbers at zero.
 */
using UnityEngine;
using System;
using System.Text;
using MsgPack.Serialization;

[Serializable]
public class S_BaseRoleData{
    public string roleName;                     //角色暱稱
    public DateTime createTime;                 //創角時間
    public DateTime lastLoginTime;              //最後登入時間
    public DateTime lastLogoutTime;             //最後登出時間
    public DateTime lastDailyResetTime;         //上次日重置時間
    public DateTime lastRefreshDailyRTime;      //上次日重整時間
    public DateTime protectEndTime;             //守護結束時間
    public DateTime protectCD;                  //攻擊保護時間
    public DateTime pvpRivalListCD;             //pvp對手名單時間
    public int refreshRivalListCount;           //玩家重新整理對手計數
    public int refreshRivalListCount_IM;        //玩家重新整理對手計數 IM
    public int zoneMsgFreeCount;                //免費對戰可選次數
    public DateTime joinGuildCD;                //加入工會CD
    public int guildDBID;                       //工會DBID
    public int itemMallPointP;                  //道具商店點數，自動回復
    public int itemMallPointPSum;               //道具商店點數總和
    public int itemMallPointG;                  //道具商店點數，永久性
    public int itemMallPointGSum;               //道具商店點數總和
    public int bonusPoint;                      //bonus點數
    public int starChip;                        //星火
    public int gold;                            //金幣
    public int sp;                              //訓練點
    public int mapExpandLv;                     //擴建地圖等級
    public int gameLv;                          //玩家PVE等級
    public int gameExp;                         //PVE魂結晶
    public int pvpLv;                           //玩家PVP等級
    public int pvpExp;                          //PVP魂結晶
    public ENUM_LanguageType languageType;      //語言類型
    public ENUM_GamePlatform platform;          //手機平台類型
    public int userGuideFlag1;                  //新手教學進度(1~32)(0:未進位, 1:完成)
    public int userGuideFlag2;                  //新手教學進度(33~64)(0:未進位, 1:完成)
    public int orgFBFriendInGame;               //遊戲內，原本的FB好友
    public int gachaLv_IM;                      //染合百式等級
    public int gachaExp_IM;                     //染合百式經驗
    public int gachaLv_SP;                      //訓練所百式摟數
    public int visitorGift_Total;               //來客的總數
    public int visitorGift_IM;                  //客人百式的數量
    public int visitorEmployTmpID;              //客人雇用成功臨時ID
    public int resGoldMax;                      //金幣最大值
    public int resSPMax;                        //訓練點最大值
    public int castleLv;                        //城堡等級，月亮符合需要解鎖
    /// <summary>
    /// Created but not passed through Init; its bools already start false.
    /// </summary>
    public S_RoleOptionFlag optionFlag = new S_RoleOptionFlag();
    /// <summary>
    /// Four slots, indexed 0 to 3 in the order given by the comment.
    /// </summary>
    public int[] evolutionPoint = new int[4];   //進位道具使用次數(0:角色, 1:武, 2:防, 3:資)
    /// <summary>
    /// Five score slots, indexed 0 to 4; gachaScore_SP below has the same size.
    /// </summary>
    public int[] gachaScore_IM = new int[5];    //染合百式分數
    public int[] gachaScore_SP = new int[5];    //訓練所百式分數

    /// <summary>
    /// Sets roleName to an empty string, so string operations on a fresh record do not meet null.
    /// </summary>
    public S_BaseRoleData(){
        roleName = string.Empty;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder("test");
        return sb.ToString();
    }

};
