/*
 * Shows a scrolling broadcast ticker that cycles queued messages through a fixed pool of slots.
 * AddMessage writes into a free slot, or else recycles one chosen by GetNextRemovedData. When the
 * ticker is inactive, AddMessage also starts a repeating UpdateMessage timer. On each tick,
 * GetNextDataIndex walks the pool round-robin from the last shown slot to find the next showable
 * message, clearing expired ones as it goes. UpdateMessage then slides that message in on one of
 * two alternating text meshes while sliding the previous line out, and when nothing is left it
 * hides the ticker and stops the timer unless messages are only being held back.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

/// <summary>
/// One pool slot: a null or empty message marks it free, and a removeTime of zero ticks means it
/// has not been displayed yet.
/// </summary>
internal class BroadcastMsgData
{
    public DateTime createTime;     //事件出現時間
    public DateTime removeTime;     //事件移除時間
    public string message;          //顯示訊息
    public bool isSystemMsg;        //是否為系統廣播
    public BroadcastMsgData()
    {
        SetEmpty();
    }
    /// <summary>
    /// Returns the slot to the free state, restoring the zero-tick times that the scan and
    /// recycling code test for.
    /// </summary>
    public void SetEmpty()
    {
        message = null;
        createTime = new DateTime(0);
        removeTime = new DateTime(0);
        isSystemMsg = false;
    }
}
public class BroadcastMessage : Singleton<BroadcastMessage>
{
    public TextMesh m_MessageText1;
    public TextMesh m_MessageText2;
    public tk2dUIMask m_TopMask;
    public tk2dUIMask m_BottomMask;

    private List<string> m_MessageList = new List<string>();

    /// <summary>
    /// Seconds between UpdateMessage ticks, so each message stays on screen this long before the
    /// next one scrolls in.
    /// </summary>
    public float m_ShowTime = 5f;
    /// <summary>
    /// Seconds after first display before a message counts as expired; with the defaults of 1 and a
    /// 5-second tick, a message shown at time t is cleared on the tick at t+5, so it appears once.
    /// </summary>
    public int m_StayTime = 1;
    /// <summary>
    /// Number of slots created on the first AddMessage, and the point where the round-robin cursor
    /// wraps.
    /// </summary>
    public int m_MaxMessage = 10;
    /// <summary>
    /// Seconds a gacha message is held back from display.
    /// </summary>
    public int m_DelayTime = 8;
    /// <summary>
    /// Counts displayed messages; its parity picks which of the two text meshes takes the incoming
    /// line.
    /// </summary>
    private int m_Index = 0;

    private List<BroadcastMsgData> m_MsgDataList;

    /// <summary>
    /// Cursor into the slot pool; -1 makes the next search start at slot 0, and GetNextDataIndex
    /// leaves -2 when only held-back messages remain.
    /// </summary>
    private int m_DataIndex = -1;

    /// <summary>
    /// Centres the ticker horizontally at half the GUI camera's native width and stretches both
    /// masks to the UI screen width, keeping their heights.
    /// </summary>
    protected virtual void Awake()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth / 2;
        transform.localPosition = pos;

        Vector2 maskSize = m_TopMask.size;
        maskSize.x = SpriteHelper.GetScreenWidthForUI();
        m_TopMask.size = maskSize;
        m_BottomMask.size = maskSize;
    }

	void Start()
	{
	}

    public void AddMessage(string message, ENUM_FixSystemMsgType type = ENUM_FixSystemMsgType.ENUM_FixSysMsg_Quest)
    {
        // The pool is built lazily here, so UpdateMessage and the helpers run only after the first
        // call.
        if (m_MsgDataList == null)
        {
            m_MsgDataList = new List<BroadcastMsgData>();

            for (int i = 0; i < m_MaxMessage; i++)
            {
                BroadcastMsgData data = new BroadcastMsgData();
                m_MsgDataList.Add(data);
            }
        }


        // The first free slot wins; when every slot is taken, GetNextRemovedData picks one to
        // overwrite.
        int index = m_MsgDataList.FindIndex(x => string.IsNullOrEmpty(x.message));
        BroadcastMsgData nextData = null;
        if (index != -1)
        {
            nextData = m_MsgDataList[index];
        }
        else
        {
            nextData = GetNextRemovedData();
        }
        nextData.message = message;
        nextData.createTime = DateTime.UtcNow;
        // Reset to zero ticks so the slot is treated as not yet displayed.
        nextData.removeTime = new DateTime(0);
        // Types ordered before FirstObtainEquipmentAmount count as system broadcasts, which keep
        // showing during battle.
        if (type < ENUM_FixSystemMsgType.ENUM_FixSysMsg_FirstObtainEquipmentAmount)
        {

            nextData.isSystemMsg = true;
        }
        else if (type == ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha)
        {
            // Pushing createTime into the future makes GetNextDataIndex skip this slot until the
            // delay, 8 seconds by default, has passed.
            nextData.createTime = nextData.createTime.AddSeconds(m_DelayTime);
        }

        // Only an inactive ticker is restarted: both texts are hidden, the alternation resets and
        // the timer restarts with an immediate first tick. An active ticker finds the new slot on
        // its next scan.
        if (gameObject.activeInHierarchy == false)
        {
            m_MessageText1.gameObject.SetActive(false);
            m_MessageText2.gameObject.SetActive(false);
            Open();
            m_Index = 0;
            CancelInvoke("UpdateMessage");
            InvokeRepeating("UpdateMessage", 0.0f, m_ShowTime);
        }
    }

    /// <summary>
    /// Prefers the slot whose removal time has already passed, taking the earliest such time; if
    /// none qualifies, it falls back to the slot with the oldest createTime, which may still be
    /// pending or on screen. Example: removal times of now-3s and now-1s pick the first.
    /// </summary>
    private BroadcastMsgData GetNextRemovedData()
    {
        BroadcastMsgData nextRemovedData = null;
        DateTime now = DateTime.UtcNow;
        for (int i = 0; i < m_MsgDataList.Count; i++)
        {
            if (m_MsgDataList[i].removeTime.Ticks != 0 && m_MsgDataList[i].removeTime < now)
            {
                now = m_MsgDataList[i].removeTime;
                nextRemovedData = m_MsgDataList[i];
            }
        }

        if (nextRemovedData == null)
        {
            now = DateTime.MaxValue;
            for (int i = 0; i < m_MsgDataList.Count; i++)
            {
                if (m_MsgDataList[i].createTime < now)
                {
                    now = m_MsgDataList[i].createTime;
                    nextRemovedData = m_MsgDataList[i];
                }
            }
        }

        return nextRemovedData;
    }

    /// <summary>
    /// Advances m_DataIndex at most one full lap. A slot with an unset or unexpired removal time is
    /// chosen, and a slot whose removal time has passed is emptied before the lap continues.
    /// Returning to the first visited slot ends the lap with -2 if some message was skipped only
    /// because of battle or delay, or with -1 otherwise.
    /// </summary>
    private void GetNextDataIndex()
    {
        int count1stIndex = -1;
        bool isFind = false;
        bool HaveExpireMsg = false;
        BroadcastMsgData currData = null;
        DateTime now = DateTime.UtcNow;

        while (isFind == false)
        {
            // 1. 塞值
            m_DataIndex++;
            if (m_DataIndex >= m_MaxMessage)
            {
                m_DataIndex = 0;
            }

            // 2. 檢查條件
            // 2.1. 第一次塞值且未算過一圈
            if (count1stIndex == -1)
            {
                count1stIndex = m_DataIndex;
            }
            // 2.2. 相等代表算過一圈
            else if (count1stIndex == m_DataIndex && isFind == false)
            {
                if (HaveExpireMsg)
                {
                    // -2 tells UpdateMessage to hide the ticker but keep the timer, since these
                    // messages can show later.
                    m_DataIndex = -2;
                }
                else
                {
                    m_DataIndex = -1;
                }
                break;
            }

            currData = m_MsgDataList[m_DataIndex];

            // 2.3. 沒有message
            if (string.IsNullOrEmpty(currData.message))
            {
                continue;
            }

            // 2.4. 戰鬥進入前後，只更新系統廣告
            var combatData = Project2App.instance.combatManager.GetCombatData();

            if (combatData != null)
            {
                if (combatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm || combatData.state == ENUM_CombatState.ENUM_CombatState_Battling)
                {
                    if (currData.isSystemMsg == false)
                    {
                        HaveExpireMsg = true;
                        continue;
                    }
                }
            }


            //如果文字要delay才出現的話
            if (currData.createTime > now)
            {
                HaveExpireMsg = true;
                continue;
            }

            // 2.5. 若文字逾時
            if (currData.removeTime > now || currData.removeTime.Ticks == 0)
            {
                if (currData.createTime <= now)
                {
                    isFind = true;
                    continue;
                }
            }
            if (currData.removeTime <= now)
            {
                // Reached only when the removal time has passed, so a shown message is freed on
                // the first scan after its stay time.
                currData.SetEmpty();
            }
        }
    }

    /// <summary>
    /// Runs on the repeating timer set in AddMessage.
    /// </summary>
    private void UpdateMessage()
    {
        GetNextDataIndex();

        // -1 stops the timer; in both cases the ticker is hidden and the cursor reset so the next
        // scan starts at slot 0.
        if (m_DataIndex < 0)
        {
            if (m_DataIndex == -1)
            {
                CancelInvoke("UpdateMessage");
            }
            this.gameObject.SetActive(false);
            m_DataIndex = -1;
            return;
        }

        // force open
        if (gameObject.activeInHierarchy == false)
        {
            Open();
        }

        // Even m_Index uses the first text mesh and odd uses the second, so consecutive messages
        // alternate.
        TextMesh txtMsgTop = null;
        if (m_Index % 2 == 0)
        {
            txtMsgTop = m_MessageText1;
        }
        else
        {
            txtMsgTop = m_MessageText2;
        }

        var nextData = m_MsgDataList[m_DataIndex];

        Vector3 txtOldPos = txtMsgTop.transform.localPosition;

        // The incoming line starts at y -42 and tweens up 40 units to -2 over half a second.
        txtOldPos.y = -42f;
        txtMsgTop.transform.localPosition = txtOldPos;
        txtMsgTop.transform.DOLocalMoveY(txtOldPos.y + 40, 0.5f, false);

        txtMsgTop.text = nextData.message;
        txtMsgTop.GetComponent<MitOutlineText>().UpdateFont();
        txtMsgTop.gameObject.SetActive(true);

        // The expiry is stamped only on first display, so a message picked again within its stay
        // time keeps its original deadline.
        if (nextData.removeTime.Ticks == 0)
        {
            nextData.removeTime = DateTime.UtcNow;
            nextData.removeTime = nextData.removeTime.AddSeconds(m_StayTime);
        }

        // update
        m_Index++;

        // After the increment the other mesh holds the previous line, and moving it up another 40
        // units scrolls it out while the new one scrolls in.
        if (m_Index % 2 == 0)
        {
            txtMsgTop = m_MessageText1;
        }
        else
        {
            txtMsgTop = m_MessageText2;
        }


        var oldPos = txtMsgTop.transform.localPosition;
        txtMsgTop.transform.DOLocalMoveY(oldPos.y + 40, 0.5f, false);
    }


}
