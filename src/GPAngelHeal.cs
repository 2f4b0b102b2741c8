/*
 * Runs an area heal: while the pointer is held, a radius indicator follows it in world space, and
 * a HUD cancel area shows whether letting go will abort. On release, every living offense troop
 * whose range points fall inside the indicator's collider gets an angel and a touch effect. A
 * repeating timer then heals those troops Touch_AttackCount times before this object destroys
 * itself. Init must run first, because it loads the templates and creates the indicator that
 * Update, the range test and casting all read. Live casts record spot, target GUIDs and time for
 * replay; in replay mode input is ignored and the public CastGodPower overload feeds back a stored
 * spot and target list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// 神力: 天使治療
/// </summary>
public class GPAngelHeal : MonoBehaviour {
    private int m_GodPowerGUID;

    private int m_SkillGUID;
    private S_Skill_Tmp m_SkillTemplete;

    /// <summary>
    /// Filled once per cast, either from the live range test or from replay GUIDs, and walked by
    /// DoHeal on every tick.
    /// </summary>
    private List<AIOffenseTroops> m_CastTargets; // 僅限野人使用者
    private bool m_IsCasted;

    /// <summary>
    /// Counts DoHeal ticks; reaching Touch_AttackCount ends the power.
    /// </summary>
    private int m_RepeatCounter;

    private GameObject m_RadiusIndicator;

    private GameObject m_TouchEffect;

    /*
     * 重播用
     */
    private ReplayKeyData m_ReplayKeyData;
    /// <summary>
    /// Set only by the replay overload, so it stays null in live play and the replay branch of
    /// CastGodPower is skipped.
    /// </summary>
    private List<int> m_ReplayTargetList;
    /// <summary>
    /// Captured on release and copied into the replay key data.
    /// </summary>
    private Vector2 m_ReplaySpot;

    void Start () {

    }

    void Update () {
        // Replay casts come through CastGodPower(ReplayKeyData) instead of input, and once cast,
        // further clicks are ignored.
        if(Project2App.instance.combatManager.IsReplayMode || m_IsCasted)
            return;

        if (Input.GetMouseButtonDown(0)) {
            // 檢查是否點擊在UI上方
            if (GUIHUDFight.instance.IsMouseOnUI()) {
                // A press on the HUD aborts the whole power, and OnGodPowerEnd destroys this
                // object.
                GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal, 0.1f);
                OnGodPowerEnd();
                return;
            }

            // 檢查是否點擊在兵營UI上方
            if(GUIHUDFight.instance.IsMouseOnBarrackUI()) {
                    // A press on the barrack UI is ignored without cancelling; the indicator stays
                    // inactive, so the hold and release branches, which require it active, do
                    // nothing.
                    return;
            }

            m_RadiusIndicator.SetActive(true);

            Vector3 wordPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Depth is pinned so the indicator sits at a fixed layer whatever the camera returns.
            wordPosition.z = -50F;
            m_RadiusIndicator.transform.position = wordPosition;

            GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
        } else if (Input.GetMouseButton(0) && m_RadiusIndicator.activeInHierarchy) {
            Vector3 wordPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            wordPosition.z = -50F;
            m_RadiusIndicator.transform.position = wordPosition;

            // The cancel area lives in GUI camera space, so the pointer is converted with that
            // camera, not the main one; the area and mask renderers swap as a hover highlight.
            if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition))) {
                GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = false;
                GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = true;
            } else {
                GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = true;
                GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = false;
            }
        } else if (Input.GetMouseButtonUp(0) && m_RadiusIndicator.activeInHierarchy) {
            // Releasing over the cancel area aborts instead of casting.
            if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition))) {
                GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
                GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal, 0.1f);
                OnGodPowerEnd();
                return;
            }

            Vector3 wordPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            wordPosition.z = -50F;
            m_RadiusIndicator.transform.position = wordPosition;

            /* 紀錄時間及位置，供重播功能使用 */
            // 座標
            m_ReplaySpot = new Vector2(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y);

            CastGodPower();
            GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
        }
    }

    public void Init(int guid) {
        // The god power template only supplies the skill template ID; range, timing and effect
        // data all come from the skill template.
        S_GodPower_Tmp godPowerTemplete = GameDataDB.GodPowerDB.GetData(guid);
        if(godPowerTemplete == null) {
            Debug.Log("無法取得神力樣板資料: " + guid);
            return;
        }

        m_GodPowerGUID = guid;
        m_SkillGUID = godPowerTemplete.SkillTmpID;

        m_SkillTemplete = GameDataDB.SkillDB.GetData(m_SkillGUID);
        if (m_SkillTemplete == null)
        {
            Debug.LogError("m_SkillTemplete == null");
            return;
        }

        // 初始化野人目標清單
        m_CastTargets = new List<AIOffenseTroops>();

        // 產生範圍指示器
        m_RadiusIndicator = Instantiate(Resources.Load("Prefabs/GodPower/GPRadiusIndicator") as GameObject) as GameObject;
        m_RadiusIndicator.transform.parent = gameObject.transform;
        m_RadiusIndicator.name = "GodPowerRadiusIndicator";
        m_RadiusIndicator.SetActive(false);
        // Indicator scale follows the skill range; for example Touch_Range 80 gives a scale of 10
        // on x and y.
        m_RadiusIndicator.transform.localScale = new Vector3(m_SkillTemplete.Touch_Range / 8f, m_SkillTemplete.Touch_Range / 8f, 1f);
    }

    private void CastGodPower() {
        if(!Project2App.instance.combatManager.IsReplayMode) {
            if(Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End) {
                // 戰鬥已經結束
                OnGodPowerEnd();
            }

            /* 紀錄時間及位置，供重播功能使用 */
            m_ReplayKeyData = new ReplayKeyData();
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
            m_ReplayKeyData.guid = m_GodPowerGUID;
            m_ReplayKeyData.targets = new List<int>();
            m_ReplayKeyData.spot = m_ReplaySpot;

            // Live play scans every offense troop and keeps those that are alive and in range.
            List<OffenseTroops> offenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
            for(int i = 0; i < offenseTroops.Count; i++) {
                if(offenseTroops[i].gameObject != null) {
                    AIOffenseTroops offenseTroopsAI = offenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                    if(offenseTroopsAI.m_TempCitizenData.hp > 0 && IsTargetInSkillRange(offenseTroopsAI)) {
                        m_CastTargets.Add(offenseTroopsAI);

                        // The GUID is recorded with the target so replay can resolve the same
                        // troops without repeating the range test.
                        m_ReplayKeyData.targets.Add(offenseTroopsAI.m_GUID);
                    }
                }
            }

            // Stored relative to combat start, not absolute game time.
            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        } else if(m_ReplayTargetList != null) {
            for(int i = 0; i < m_ReplayTargetList.Count; i++) {
                // Replay GUIDs that no longer resolve to a troop are skipped.
                AIOffenseTroops targetAI = Project2App.instance.combatManager.FindOffenseTroopsAI(m_ReplayTargetList[i]);
                if(targetAI != null) {
                    m_CastTargets.Add(targetAI);
                }
            }
        }

        // 產生天使
        for(int i = 0; i < m_CastTargets.Count; i++) {
            GameObject angelHealObject = Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal_Angel") as GameObject) as GameObject;
            GPAngelHeal_Angel gpAngelHealAngel = angelHealObject.GetComponent<GPAngelHeal_Angel>();
            // Hover height is sprite height plus 65; a 100-unit sprite gives a YOffset of 165.
            gpAngelHealAngel.YOffset = m_CastTargets[i].gameObject.GetComponent<tk2dSprite>().GetBounds().size.y + 55F + 10F;
            angelHealObject.transform.localPosition = new Vector3(0F, 0F, 0F);
            // The angel starts 800 units above its hover point, which matches the angel's 800-unit
            // descent path.
            angelHealObject.transform.position = new Vector3(m_CastTargets[i].gameObject.transform.position.x, m_CastTargets[i].gameObject.transform.position.y + 800F + gpAngelHealAngel.YOffset, -40F);
            gpAngelHealAngel.Target = m_CastTargets[i].gameObject;
            // Angel lifetime equals the whole heal duration; for example 5 ticks at 600 ms give 3
            // seconds.
            gpAngelHealAngel.LiveTime = m_SkillTemplete.Touch_AttackCount * (m_SkillTemplete.Touch_AttackDelay / 1000F);

            gpAngelHealAngel.BeginEnterMove();

            // 載入，並在目標物件上產生觸發特效
            if(m_SkillTemplete.Touch_ResID != null) {
                StringBuilder filePath = new StringBuilder();
                filePath.Append("Prefabs/Effect/");
                filePath.Append(m_SkillTemplete.Touch_ResID.ToString());

                GameObject touchEffectSrc = Resources.Load(filePath.ToString()) as GameObject;

                if(touchEffectSrc == null) {
                    Debug.LogError("觸發特效不存在: " + filePath.ToString());
                } else {
                    GameObject touchActionObject = Instantiate(touchEffectSrc) as GameObject;
                    // Parenting to the target's feet makes the effect follow it; it is destroyed
                    // after the same heal duration as the angel.
                    touchActionObject.transform.parent = m_CastTargets[i].APFeet;
                    touchActionObject.transform.localPosition = new Vector3(0F, 0F, -0.01F);

                    Destroy(touchActionObject, m_SkillTemplete.Touch_AttackCount * m_SkillTemplete.Touch_AttackDelay / 1000F);
                }
            }
        }

        // The first heal fires almost at once, then every Touch_AttackDelay milliseconds; the
        // method is invoked by name, so renaming DoHeal breaks it.
        InvokeRepeating("DoHeal", 0.001f, m_SkillTemplete.Touch_AttackDelay / 1000f);

        // 產生召喚特效
        m_TouchEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHealTouchEffect") as GameObject) as GameObject;
        m_TouchEffect.transform.parent = gameObject.transform;
        m_TouchEffect.transform.localPosition = new Vector3(0F, 0F, 0F);
        // Depth is derived from y so effects lower on screen sit nearer; y 0 gives (0 − 10000) ×
        // 0.00001 − 0.3 = −0.4.
        m_TouchEffect.transform.position = new Vector3(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y, (m_RadiusIndicator.transform.position.y - 10000F) * 0.00001F - 0.2F - 0.1F);

        Project2App.PlaySoundEffectOneShotByGUID(20250);

        // Only live play hides the indicator and starts the HUD cooldown; replay hides the
        // indicator with the one-second Invoke instead.
        if(!Project2App.instance.combatManager.IsReplayMode) {
            // 關掉提示線
            m_RadiusIndicator.renderer.enabled = false;
            // CD起始
            GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal);
        }

        Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);
        // From here Update returns early, so no second cast can start.
        m_IsCasted = true;
    }

    public void CastGodPower(ReplayKeyData replayKeyData) {
        // Only x and y come from the replay data; the indicator keeps its own depth.
        m_RadiusIndicator.transform.position = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, m_RadiusIndicator.transform.position.z);
        m_RadiusIndicator.SetActive(true);

        // 1秒後關掉提示線
        Invoke("HideRadiusIndicator", 1f);

        // 取出法術目標清單
        m_ReplayTargetList = replayKeyData.targets;

        CastGodPower();

        // The enum value is computed from the GUID; for example GUID 21 gives (21 − 1) / 10 − 1 =
        // 1.
        GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)((m_GodPowerGUID - 1) / 10 - 1), 1f);
    }

    private void DoHeal() {
        for(int i = 0; i < m_CastTargets.Count; i++) {
            // Checks both the stored component and its object so troops destroyed during the heal
            // are skipped.
            if(m_CastTargets[i] != null && m_CastTargets[i].gameObject != null) {
                AIOffenseTroops targetAI = m_CastTargets[i].gameObject.GetComponent<AIOffenseTroops>();
                // Live play heals only targets with hp above zero, while replay heals every listed
                // target regardless of hp.
                if(!Project2App.instance.combatManager.IsReplayMode) {
                    if(targetAI.m_TempCitizenData.hp > 0) {
                        targetAI.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Player, -1, m_SkillGUID, true);
                    }
                } else {
                    targetAI.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Player, -1, m_SkillGUID, true);
                }
            }
        }

        m_RepeatCounter++;

        // Destroying this object also stops the repeating DoHeal invoke.
        if(m_RepeatCounter >= m_SkillTemplete.Touch_AttackCount) {
            OnGodPowerEnd();
        }
    }

    /// <summary>
    /// 觸發結束
    /// </summary>
    private void OnGodPowerEnd() {
        // 神力施放狀態
        Project2App.instance.combatManager.CastingGPAngelHeal = null;

        // The radius indicator and touch effect are children and go with it; angels and feet
        // effects are unparented and end on their own timers.
        Destroy(gameObject);
    }

    // 目標是否在技能的攻擊範圍
    private bool IsTargetInSkillRange(AITroops target) {
        // Checks the first 20 collider points and returns true on the first one inside, so the
        // target's point array must hold at least 20 entries.
        for (int i = 0; i < 20; i++)
        {
			// Center to CenterPoint
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            // Each point is an offset from the range collider's transform, tested against the
            // indicator's 2D collider.
            if(m_RadiusIndicator.collider2D.OverlapPoint(pos)) {
                // 目標在技能的攻擊範圍裡
                return true;
            }
        }

        return false;
    }

    private void HideRadiusIndicator() {
        m_RadiusIndicator.SetActive(false);
    }
}
