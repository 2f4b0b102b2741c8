/// <summary>
/// Gathers game-wide const values: invalid-ID markers, per-role caps, map sizes, ID ranges for
/// templates and item-mall entries, combat timing and energy, and guild, arena, trap and tourist
/// limits. Because they are const, every referencing assembly compiles the value in, so changing
/// one requires rebuilding those assemblies.
/// </summary>
public class GameDefine
{
    #region VersionInfo
    public const string GAME_VERSION_NUMBER = "0.9.0.AU";
    /// <summary>
    /// Database IDs treat 0 as invalid, while the ID, GUID and template-ID markers below use -1, so
    /// each check must use the marker that matches its kind of ID.
    /// </summary>
    public const int INVALID_DBID = 0;
    public const int INVALID_ID = -1;
    public const int INVALID_GUID = -1;
    public const int INVALID_TEMPLATEID = -1;
    #endregion
    //-------------------------------------------------------------------------------------
    //
    // Game Design Define
    //
    //-------------------------------------------------------------------------------------
    #region GameSystem
    public const int MAX_ROLE_NAME = 64;
    public const int USERGUIDE_40 = 40;   // 資源已滿的使用者引導
    /// <summary>
    /// 600 seconds is ten minutes without a request.
    /// </summary>
    public const int IDLE_DISCONNECT_TIME = 600;  // seconds 閒置多久會被踢出(閒置就是不會送任何Request給server, server不會重建timer)
    #endregion
    #region Unit
    public const int TMP_UNIT_CASTLE_ID = 3000000;
    /// <summary>
    /// The castle and teleport template IDs are 100 apart. MAP_BUILDING_CASTLE_GUID and
    /// MAP_BUILDING_TELEPORT_GUID below use 0 and 1 for the castle and teleport entries.
    /// </summary>
    public const int TMP_UNIT_TELEPORT_ID = 3000100;
    public const int TMP_UNIT_MAX_LEVEL = 20;
    public const int TMP_UNIT_CASTLELV_MAX = 20;
    #endregion
    #region Shop
    /// <summary>
    /// 220 lies inside the item-mall gacha range 100 to 999 defined below, after
    /// ITEMMALL_GACHA_ITEMMALL_STARTID (200).
    /// </summary>
    public const int TMP_IM_GACHANEWBIEFREE_STARTID = 220;    // IM random summon
    public const int TMP_IM_PVPPRACTICE_ID = 13001;
    public const int TMP_RESOURCEMAX_TYPE = 8;
    public const int TMP_RESOURCEBUY_INTERVAL_MAX = 10;
    public const int TMP_GACHA_TYPE = 2;     // 卡池類型, 1:IM, 2:SP
    public const int TMP_GACHA_MAX_STARTLV = 6;
    public const int TMP_GACHA_MAX_VOC = 20;            // 20種職業
    public const int TMP_GACHA_MAX_GIFTBOX = 10;        // Item/Gift最大數
    /// <summary>
    /// Probabilities are out of 10000, so a value of 2500 means 25 percent and 10000 means certain.
    /// </summary>
    public const int TMP_GACHA_MAX_PROBABILITY = 10000; // 機率最大1萬分比
    #endregion
    #region Achievement
    public const int TMP_ACHIEVEMENT_STAGE_MAX = 5;
    #endregion
    #region GiftBox
    public const int TMP_GIFTBOX_GIFT_MAX = 10;
    public const int TMP_GIFTBOX_ITEMCOUNT_MAX = 10;
    /// <summary>
    /// The PVP and PVE gift-box start IDs step by 100 from 50000 to 50500, so each block has at
    /// most 100 IDs before the next start.
    /// </summary>
    public const int TMP_GIFTBOX_PVPTYPE1_STARTID = 50000;
    public const int TMP_GIFTBOX_PVPTYPE2_STARTID = 50100;
    public const int TMP_GIFTBOX_PVPTYPE3_STARTID = 50200;
    public const int TMP_GIFTBOX_PVETYPE1_STARTID = 50300;
    public const int TMP_GIFTBOX_PVETYPE2_STARTID = 50400;
    public const int TMP_GIFTBOX_PVETYPE3_STARTID = 50500;
    public const int TMP_GIFTBOX_EVENT_STARTID = 200000;
    public const int TMP_GIFTBOX_LOGINBONUS_STARTID = 70000;
    public const int TMP_GIFTBOX_PVPDEFBONUS_STARTID = 110000;
    #endregion
    #region Visitor
    public const int TMP_VISITORGIFT_GIFT_MAX = 11;       //禮物個數
    public const int TMP_VISITORGIFT_MAXPR = 1000;
    public const int TMP_VISITOREMPLOY_RANDCOUNT = 6;    //每次隨機僱傭的人數
    public const int TMP_VISITOREMPLOY_MAXPR = 1000;
    #endregion
    #region Quest
    public const int TMP_QUEST_FIRST_ID = 1000;
    /// <summary>
    /// Daily quests take 4000 to 4999 inclusive and event quests take 6000 to 6999, which is 1000
    /// IDs each.
    /// </summary>
    public const int TMP_QUEST_DAILY_STARTID = 4000;
    public const int TMP_QUEST_DAILY_ENDID = 4999;
    public const int TMP_QUEST_EVENT_STARTID = 6000;
    public const int TMP_QUEST_EVENT_ENDID = 6999;
    /// <summary>
    /// 72 hours is three days.
    /// </summary>
    public const int TMP_EVENT_DURATIONHOUR_MAX = 72;
    #endregion
    #region Trap
    /// <summary>
    /// Heaped traps are capped at 5, against 20 heaped god powers in GODPOWER_HEAP_MAX.
    /// </summary>
    public const int TMP_TRAP_HEAP_MAX = 5;             //GameServer中, 最多Heap幾個Trap
    public const int TMP_STAR_CONVERT_INTENSIFY_GUID = 100;
    #endregion
    public const int ROLE_MAX_REFRESHRLCOUNT = 3;
    public const int ROLE_MAX_REFRESHRLCOUNTIM = 10;
    public const int ROLE_MAX_ITEMMALLPOINT = 10000000;
    /// <summary>
    /// The largest caps, 1000000000, stay under int.MaxValue (2147483647). Two of them add up
    /// safely, but a sum of three passes the int range.
    /// </summary>
    public const int ROLE_MAX_BONUSPOINT = 1000000000;
    public const int ROLE_MAX_STARCHIP = 9999;
    public const int ROLE_MAX_GOLD = 1000000000;
    public const int ROLE_MAX_SP = 1000000000;
    public const int ROLE_MAX_EVOLUTIONPOINT = 100000;
    public const int ROLE_MAX_WORKER = 5;                //最大村民
    public const int ROLE_MAX_EXPANDLV = 6;              //最大擴充等級

    public const int ROLE_MAX_GAMELV = 100;
    public const int ROLE_MAX_GAMEEXP = 1000000000;
    public const int ROLE_MAX_PVPLV = 7;                 //最大PVP等級
    public const int ROLE_MAX_PVPEXP = 2000;            //最大PVP經驗

    public const int ROLE_MAX_GACHALV_IM = 5;           // 道具召喚
    public const int ROLE_MAX_GACHALV_SP = 5;           // 靈魂召喚
    public const int ROLE_MAX_GACHASCORE = 1000;        // 可兌換物品最大Score

    public const int ROLE_MAX_ACHIEVEMENT = 20;
    public const int ROLE_MAX_BARRACK_CITIZEN = 16;
    /// <summary>
    /// 16 citizens in rows of 8 makes two full rows.
    /// </summary>
    public const int ROLE_MAX_BARRACK_CITIZEN_ONEROW = 8;
    public const int ROLE_MAX_PVEMAP = 10;
    public const int ROLE_MAX_EVENT = 5;
    public const int ROLE_MAX_LOGINBONUS = 6;
    public const int ROLE_MAX_GLOBALMAILFLAG = 640;
    public const int ROLE_MAX_ROAD = 100;
    public const int ROLE_MAX_BUILDING = 100;
    public const int ROLE_MAX_DECO = 200;
    public const int ROLE_MAX_CITIZEN = 100;            // PK也是用這變數, 若要修改要改PK用的變數
    public const int ROLE_MAX_HISTROY = 30;
    public const int ROLE_MAX_QUEST = 20;
    public const int ROLE_MAX_ITEM = 100;
    public const int ROLE_MAX_PVELEVEL = 100;
    public const int ROLE_MAX_GODPOWER = 5;
    public const int ROLE_MAX_PVPRIVALDATA = 7;
    public const int ROLE_MAX_PKDEFCITIZEN = 5;
    public const int ROLE_MAX_MERCENARYIN = 8;
    public const int ROLE_MAX_MAIL = 10;
    public const int ROLE_MAX_FRIEND = 100;
    public const int ROLE_MAX_TRAP = 50;

    public const int ROLE_MAX_CITIZEN_NORMALLV = 99;    // Citizen Normal Lv
    public const int ROLE_MAX_CITIZEN_EXP = 1000000000;   // Citizen Normal Exp
    public const int ROLE_MAX_BUILDING_ASSIGNCITIZEN = 3;       // Building max assign citizen count

    /// <summary>
    /// The map grid is 64 by 64, or 4096 cells. The default start area runs from x 21 to 42 and y 0
    /// to 31, inside that grid.
    /// </summary>
    public const int MAP_SPACE_X_MAX = 64;     //最大空間
    public const int MAP_SPACE_Y_MAX = 64;     //最大空間
    public const int MAP_STARTX_DEFAULT = 21;     //出生地設定
    public const int MAP_STARTY_DEFAULT = 0;      //出生地設定
    public const int MAP_ENDX_DEFAULT = 42;     //出生地設定
    public const int MAP_ENDY_DEFAULT = 31;    //出生地設定
    public const int MAP_ROAD_SPACE = 2;      //道路間隔

    public const int MAP_LOCATIONLV_MAX = 5;    // 城市還沒換等級前的初始值
    public const int MAP_BUILDING_CASTLE_GUID = 0;    // 建築物城堡在表格的GUID 我寫死了 打死不改
    public const int MAP_BUILDING_TELEPORT_GUID = 1;    // 傳送陣
    
    #region Farm
    /// <summary>
    /// 60 minutes makes one production cycle an hour.
    /// </summary>
    public const float FARM_BIZUNIT_PRODUCE_CYCLE = 60f; // 經營性建築的產量週期 (分鐘)
    public const int FARM_BARRACK_STARLV_MAX = 150;    // 兵營可上升的最高星級 每101等為1星級
    public const int FARM_CITIZEN_SLV_TO_NLV = 20;   // 每多少升星級可以轉換+1級
    public const int FARM_SENDZONEMSG_MAXSIZE = 128;     // 可藉由Farm分享城市 最大128
    #endregion
    #region Combat
    /// <summary>
    /// 21600 is 6 × 3600, six hours if counted in seconds as GUILD_JOINCD is.
    /// </summary>
    public const int COMBAT_REFRESHPVPRIVALLIST_CD = 21600;
    public const int COMBAT_CONFIRMTIME_MAX = 60;    // Build Confirmed need N seconds
    public const int COMBAT_ACTIVETIME_MAX = 300;    // Battle missing time if player not react after N seconds
    public const int COMBAT_DAMAGELISTSIZE_MAX = 50;
    /// <summary>
    /// Energy starts at 24 and each dispatch costs 3, so 8 dispatches empty it unless destroyed
    /// towers (4), buildings (1) or citizens (1) refill it, up to this cap of 99.
    /// </summary>
    public const int COMBAT_ENERGY_MAX = 99;     // Combat energy max
    public const int COMBAT_ENERGY_INITIAL = 24;     // 出兵channel力
    public const int COMBAT_ENERGY_COST = 3;      // 出兵channel力消耗
    public const int COMBAT_ENERGY_DESTROYTOWER = 4;      // 摧毀守衛回復channel力
    public const int COMBAT_ENERGY_DESTROYBUILDING = 1;      // 摧毀建築回復channel力
    public const int COMBAT_ENERGY_DESTROYCITIZEN = 1;      // 殺死市民回復channel力
    public const int COMBAT_TACTICAL_TARGETING_CD = 10;     // 強制使用tactical需要花的本地CD時間
    public const int COMBAT_TACTICAL_ADVANCE_CD = 10;     // 強制出兵需要花的本地CD時間
    public const int COMBAT_MERCENARY_CD = 10;     // Taunt需要花的本地CD時間
    /// <summary>
    /// Combat dispatches are spaced 0.375 seconds apart, while PK_SEND_INTERVAL uses 1.0 second.
    /// </summary>
    public const float COMBAT_SEND_INTERVAL = 0.375f;   // send出兵間隔秒數(主要如果間隔太短, 不同端點可能會有誤差)
    public const int COMBAT_TACTICAL_TARGETING_RADIUS = 18;     //間接攻擊大招轟炸半徑 (float)6.5*2 + 小數
    public const int COMBAT_SUMMARY_STAR_MAX = 3;    // 戰鬥結束的最高星數(只有3星)
    /// <summary>
    /// Thresholds rise 50, 75 and 100 for one to three stars, and the castle adds 25. For example,
    /// 50 percent plus the castle's 25 reaches the two-star 75.
    /// </summary>
    public const int COMBAT_SUMMARY_1STARPercent = 50;   // 1星的毀滅百分比最低值
    public const int COMBAT_SUMMARY_2STARPercent = 75;   // 2星的毀滅百分比最低值
    public const int COMBAT_SUMMARY_3STARPercent = 100;  // 3星的毀滅百分比最低值
    public const int COMBAT_CASTLE_PERCENT = 25;   // 毀滅城堡可加百分比
    public const int COMBAT_HISTROY_TROOP_MAX = 10;   // 紀錄過去戰鬥資訊(等級差距內)
    /// <summary>
    /// The shown count of 6 stays below the stored limit of 10.
    /// </summary>
    public const int COMBAT_HISTROY_TROOP_SHOW_MAX = 6;   // 紀錄過去兵種出征資訊(等級差距內) 出征目標的兵等資訊用兵種去做關連資料
    public const int COMBAT_HISTROY_SAVETIME_MAX = 1;    // 紀錄過去戰鬥資訊的保存時限(等級差距內) 1天
    public const int COMBAT_REPLAY_SIZE_MAX = 5;   // 快轉純播表單單位
    public const int COMBAT_REPLAY_SAVETIME_MAX = 3;   // 一天只能保存3個replay file 1個battle1個file, 另外PVP最後意外斷線或暫停也會811產生file
    #region Combat Extra Bonus
    /// <summary>
    /// The four extra-bonus chances add up to 100 (69 + 20 + 10 + 1).
    /// </summary>
    public const int COMBAT_EXTRABONUS_PR_NONE = 69;   // 一個都沒有
    public const int COMBAT_EXTRABONUS_PR_TYPE1 = 20;   // 二個有1個
    public const int COMBAT_EXTRABONUS_PR_TYPE2 = 10;   // 二個都有
    public const int COMBAT_EXTRABONUS_PR_TYPE3 = 1;    // 三個都有
    #endregion Combat Extra Bonus
    #endregion Combat
    #region PVE
    public const int PVE_MAPLEVEL_MAX = 10;   // 見底層定義
    /// <summary>
    /// The opening level of 8 is below the map level maximum of 10.
    /// </summary>
    public const int PVE_MAPLEVEL_OPEN = 8;    // Map開放等級
    public const int PVE_LEVELKIND_COUNT = 3;    // 關卡種類, PVE_MapInList配置種類
    public const int PVE_MAPHARDLV_MAX = 10;   // 關卡入口變強
    public const int PVE_UPDATEHARDLV_STARCOND = 15;   // 勝利一次後可變更困難度條件星星數
    #endregion
    public const int GODPOWER_LEVEL_MAX = 10;     // 神力技最大等級
    public const int GODPOWER_HEAP_MAX = 20;     // 神力技在GameServer中, 最多Heap幾個Godpower技能
    public const int GODPOWER_CD = 1; // 按下施展囤神力技後, 會有多少Sec不可施開始施放(含Preview)
    #region ItemMall
    public const int IM_BUYSINGLEGP_BUY_MAX = 100;    // 非神力等級, 購買單個神力技金數可累積最大次數
    public const int IM_BUYSINGLEGP_COST_MAX = 999;    // 非神力等級, 購買單個神力技貴最高要花=N個靈魂召喚點數付一個
    public const int IM_UPGRADEGACHALV = 4;    // 打3次+4次=就要畫面通知有提升召喚石
    /// <summary>
    /// These group numbers match TMP_GACHA_TYPE's scheme of 1 for IM and 2 for SP.
    /// </summary>
    public const int IM_GACHALVGROUP_SOUL = 2;    // GachaLv有2大群, 1:IM 2:SP
    public const int IM_GACHALVGROUP_ITEMMALL = 1;    // GachaLv有2大群, 1:IM 2:SP
    #endregion
    #region GuildSys
    /// <summary>
    /// A guild holds between 20 and 50 members, with up to GUILD_MAX_ELDERCOUNT (5) elders.
    /// </summary>
    public const int GUILD_MIN_MEMBER = 20;   // 族群最小人數(輿論要用)
    public const int GUILD_MAX_MEMBER = 50;   // 族群最大人數
    public const int GUILD_MAX_MESSAGE = 10;   // 族群最多可留言數
    public const int GUILD_MAX_JOINLIMIT_PVPEXP = 99999;  // 加入限制可設定最大Pvp經驗等級
    public const int GUILD_MAX_ELDERCOUNT = 5;   // 族群最多可設定副族長數
    public const int GUILD_MAX_MCBONUS = 20;   // 族群能給個人MC最大百分比
    /// <summary>
    /// 43200 seconds is 12 × 3600.
    /// </summary>
    public const int GUILD_JOINCD = 43200; // 12hr
    public const int GUILD_CREATEFEE = 30000;
    public const int GUILD_PROPOSELISTSIZE = 10; //目前記錄最近10筆不同行為的個人收到的推薦紀錄(現在有推薦與申請)
    public const int GUILD_CREATE_BUILDING_LV = 1;

    public const int GUILD_SEARCH_ID_INPUT_LENGTH = 8;
    public const int GUILD_SEARCH_GUILD_CD_TIME = 10000;
    public const int GUILD_SET_GUILD_TITLE_CD_TIME = 2000;
    public const int GUILD_EDIT_GUILD_CD_TIME = 10000;
    public const int GUILD_SET_MY_MERCENARY_CD_TIME = 2000;//設定傭兵呼叫請求端限速(以免手癢狂按)
    public const int GUILD_SET_MESSAGE_CD_TIME = 2000;    //設定留言cd
    public const int GUILD_CHANNEL_MAX_MESSAGE = 100;     //族群頻道紀錄最大留言數
    public const int GUILD_REDEEM_CD_TIME = 10000;    // 族群MC兌換cd
    #endregion
    #region Arena
    public const int ARENA_MAP_SPACE_X_MAX = 16;     //最大空間
    public const int ARENA_MAP_SPACE_Y_MAX = 16;     //最大空間
    /// <summary>
    /// 256 is 16 × 16, the arena's full cell count.
    /// </summary>
    public const int ARENA_MAP_SIZE_MAX = 256;     //最大空間
    #endregion
    public const int MESSAGE_REPLAY_CD_TIME = 10000;          //Zone與Guild的message CD時間
    #region ItemMall
    public const int ITEMMALL_IAP_STARTID = 0;
    public const int ITEMMALL_IAP_ENDID = 99;
    public const int ITEMMALL_GACHA_SOUL_STARTID = 100;
    public const int ITEMMALL_GACHA_ITEMMALL_STARTID = 200;
    /// <summary>
    /// Equals ITEMMALL_GACHA_SOUL_STARTID (100), and the item-mall gacha block starts at 200; both
    /// lie inside 100 to 999.
    /// </summary>
    public const int ITEMMALL_GACHA_STARTID = 100;
    public const int ITEMMALL_GACHA_ENDID = 999;
    /// <summary>
    /// Inclusive ranges: worker expansion runs 1000 to 1002 (3 IDs), citizen expansion 1100 to 1109
    /// (10 IDs), and barrack star level 1200 to 1217 (18 IDs).
    /// </summary>
    public const int ITEMMALL_CASTLE_EXPAND_WORKER_STARTID = 1000;
    public const int ITEMMALL_CASTLE_EXPAND_WORKER_ENDID = 1002;
    public const int ITEMMALL_CASTLE_EXPAND_CITIZEN_STARTID = 1100;
    public const int ITEMMALL_CASTLE_EXPAND_CITIZEN_ENDID = 1109;
    public const int ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_STARTID = 1200;
    public const int ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_ENDID = 1217;

    public const int ITEMMALL_STUFF_SUMMON_TICKET_STARTID = 10000;
    public const int ITEMMALL_STUFF_SUMMON_TICKET_ENDID = 10099;

    /// <summary>
    /// 2000 to 2003 gives 4 time-expand IDs.
    /// </summary>
    public const int ITEMMALL_COMBATPROTECT_TIMEEXPAND_STARTID = 2000;
    public const int ITEMMALL_COMBATPROTECT_TIMEEXPAND_ENDID = 2003;
    public const int ITEMMALL_INSTANTLY_BUILDING_COMPLETE = 2100;
    public const int ITEMMALL_INSTANTLY_GODPOWER_UPGRADE = 2102;            // 神力技升級
    public const int ITEMMALL_INSTANTLY_GODPOWER_CREATE = 2103;             // 神力技快速建立
    public const int ITEMMALL_INSTANTLY_GODPOWER_FILL = 2104;               // 神力技填滿
    public const int ITEMMALL_INSTANTLY_GODPOWER_BUYONBATTLE = 2105;        // 戰鬥中購買神力技
    public const int ITEMMALL_INSTANTLY_PVP_REFRESHLIST = 2106;             // 快速重新整理PVP出征名單
    public const int ITEMMALL_INSTANTLY_BUILDING_LIGHTNINGUPGRADE = 2107;   // 閃電升級建築
    public const int ITEMMALL_INSTANTLY_SUMMON_UPGRADE_SOUL = 2108;         // 靈魂召喚升級(Money轉招兵貨幣)
    public const int ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL = 2109;     // 道具召喚升級(Gem轉招兵貨幣)
    public const int ITEMMALL_INSTANTLY_GODPOWER_LIGHTNINGUPGRADE = 2110;   // 閃電升級神力技
    /// <summary>
    /// 2300 to 2318 gives 19 road-expansion IDs, and 2350 to 2354 gives 5 map unlocks.
    /// </summary>
    public const int ITEMMALL_ROAD_EXPAND_STARTID = 2300;
    public const int ITEMMALL_ROAD_EXPAND_ENDID = 2318;
    public const int ITEMMALL_MAP_UNLOCK_STARTID = 2350;       //解鎖地圖
    public const int ITEMMALL_MAP_UNLOCK_ENDID = 2354;
    public const int ITEMMALL_INSTANTLY_BUYGOLD = 2400;
    public const int ITEMMALL_INSTANTLY_BUYSOUL = 2401;
    #region 不會直接影響到存檔, 僅是提供給客戶端Goods效果使用
    public const int ITEMMALL_Goods_STARTID = 13000;                     // 建築等
    #endregion
    #endregion
    #region Trap
    public const float RANGE_BUNKER_DEPLOY = 6.0f; // 地雷掩体可放區域
    public const int TRAP_SIZE = 2;
    #endregion
    #region Skill
    public const float SKILL_CHAINLIGHTING_JUMP_DISTANCE = 180.0f;  // 炸電跳躍距離
    #endregion
    #region PK
    public const int PK_ACTIVETIME_MAX = 60;

    public const float PK_SEND_INTERVAL = 1.0f;   // send出兵間隔秒數(主要如果間隔太短, 不同端點可能會有誤差)
    public const int MERCENARY_TO_CITIZEN_STARTGUID = 1000; //傭兵暫時轉市民guid起始號碼
    #endregion

    #region Tourist
    public const int TOURIST_MAX_SHOPPING_TIME = 3;     // 最欠購買3次                         
    public const float TOURIST_IN_SHOOP_TIME = 5.0f;    // 5秒找不到攤位就會離開
    public const int TOURIST_REMAIN_TIME = 30;          // 30秒觀光時間結束
    #endregion
}
