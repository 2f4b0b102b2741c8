/*
 * Wraps the TalkingData analytics SDK. The manager registers itself on Project2App in Awake,
 * starts a session from the current packing info, and forwards account, charge, item, mission and
 * custom events. Every public forwarding method returns immediately until StartTalkingData has
 * found packing info and set m_IsInit. EndTalkingData leaves that flag set, so OnApplicationPause
 * can end the session on pause and restart it on resume. The account setters only change the
 * object that SetAccount stored, so SetAccount has to come first.
 */
using UnityEngine;
using System.Collections.Generic;

public class TalkingDataManager : MonoBehaviour
{
    private TDGAAccount m_Account;
    private bool m_IsInit = false;
        

    private void Awake()
    {
        // Other code reaches this manager through the Project2App singleton.
        Project2App.instance.m_TalkingDataManager = this;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        // This does nothing if the session never started.
        EndTalkingData();
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        //判斷是否完成過一次Initial流程，如果沒有，停止執行
        if (!m_IsInit)
            return;

        if (pauseStatus)
        {
            EndTalkingData();
        }
        else
        {
            // A resume restarts the session only once the app reports that initialization is
            // finished. The account name is applied again afterwards, and only when a role system
            // exists.
            if (Project2App.instance.InitializeOK)
            {
                StartTalkingData();
                if (Project2App.instance.roleSystem != null)
                {
                    SetAccount(Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
                }
            }
        }
    }

    /// <summary>
    /// 開始執行TalkingData
    /// </summary>
    public void StartTalkingData()
    {
        ///抓出PackingInfo中DistributionChannel與TalkingDataID作為初始化參數
        S_PackingInfo packInfo = PackingInfoMgr.GetNowPackingInfo();
        // With no packing info, nothing starts and m_IsInit keeps its value. Before the first
        // successful start, every other method stays a no-op.
        if (packInfo != null)
        {
            TalkingDataGA.OnStart(packInfo.TalkingDataID, packInfo.DistributionChannel);
            m_IsInit = true;
            Debug.Log("Start TalkingData.");
        }
    }
    /// <summary>
    /// 結束執行TalkingData
    /// </summary>
    private void EndTalkingData()
    {
        if (!m_IsInit)
            return;

        TalkingDataGA.OnEnd();
        Debug.Log("End TalkingData.");
    }

    /// <summary>
    /// 設定帳戶
    /// </summary>
    public void SetAccount(string accountId)
    {
        if (!m_IsInit)
            return;

        // Keeps the returned account object. Until this runs, SetAccountType, SetAccountName,
        // SetGameServer and SetLevel do nothing.
        m_Account = TDGAAccount.SetAccount(accountId);
    }

    /// <summary>
    /// 設定帳戶類型
    /// </summary>
    public void SetAccountType(AccountType accountType)
    {
        if (!m_IsInit)
            return;

        // The check lets the type setter be called before SetAccount without failing.
        if (m_Account != null)
        {
            m_Account.SetAccountType(accountType);
        }
    }

    /// <summary>
    /// 設定名稱
    /// </summary>
    public void SetAccountName(string accountName)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetAccountName(accountName);
        }
    }


    /// <summary>
    /// 設定伺服器
    /// </summary>
    public void SetGameServer(string gameServer)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetGameServer(gameServer);
        }
    }

    /// <summary>
    /// 設定等級
    /// </summary>
    public void SetLevel(int level)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetLevel(level);
        }
    }

    public void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        if (!m_IsInit)
            return;

        // Forwards every argument unchanged. OnChargeSuccess later takes only the orderId.
        TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public void OnChargeSuccess(string orderId)
    {
        if (!m_IsInit)
            return;

        TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }

    public void OnReward(double virtualCurrencyAmount, string reason)
    {
        if (!m_IsInit)
            return;

        TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
    }

    public void OnItemPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        if (!m_IsInit)
            return;

        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
    }

    public void OnItemUse(string item, int itemNumber)
    {
        if (!m_IsInit)
            return;

        TDGAItem.OnUse(item, itemNumber);
    }

    public void OnMissionBegin(string missionId)
    {
        if(!m_IsInit)
            return;

        TDGAMission.OnBegin(missionId);
    }

    public void OnMissionCompleted(string missionId)
    {
        if (!m_IsInit)
            return;

        TDGAMission.OnCompleted(missionId);
    }

    public void OnMissionFailed(string missionId, string cause)
    {
        if (!m_IsInit)
            return;

        TDGAMission.OnFailed(missionId, cause);
    }

    public void OnEvent(string actionId,Dictionary<string, object> parameters)
    {
        if (!m_IsInit)
            return;

        // The dictionary is passed through as-is as the event's parameters.
        TalkingDataGA.OnEvent(actionId, parameters);
    }
    /// <summary>
    /// 計算玩家進入遊戲城堡任務資料
    /// </summary>
    public void FirstLog()
    {
        if (!m_IsInit)
            return;

        // Builds the mission ID from the castle level, so level 3 gives "Castle3". It goes through
        // OnMissionBegin, which repeats the init check.
        OnMissionBegin("Castle" + Project2App.instance.roleSystem.GetRoleData().GetCastleLv().ToString());
    }
    /// <summary>
    /// 修正1129誤差
    /// </summary>
    public void CorrectData()
    {
        if (!m_IsInit)
            return;

        // Sends one purchase record for item "2100" with a negative virtual-currency price.
        OnItemPurchase("2100", 1, -367633);
    }
    
}
