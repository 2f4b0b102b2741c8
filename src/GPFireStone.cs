/*
 * Runs the fire-stone god power: in live play a press-drag-release gesture picks an impact point
 * and a direction, then a falling stone effect is tweened to that point and its kernel is tweened
 * on along the direction. Control flows from Update through CastGodPower, then the tween callbacks
 * OnGodPowerHit, OnGodPowerEnd and DisableProgressEffect, which destroys the object. While the
 * kernel moves, FixedUpdate damages defense-side troops and buildings under it once each and
 * records their IDs in a replay key. In replay mode the recorded key is fed to the public
 * CastGodPower overload, and recorded targets are damaged on a timer.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GPFireStone : MonoBehaviour
{
    /// <summary>
    /// Radius of the circle around the kernel effect that DoDamage tests for hits.
    /// </summary>
    private const float m_KernelRadius = 32.0f;
    /// <summary>
    /// Distance of the end point B from the impact point A. At the kernel speed of 200 units per
    /// second, the post-impact slide takes 300 / 200 = 1.5 seconds, the same span that
    /// DoReplayDamage's interval spreads the targets over.
    /// </summary>
    private const float m_KernelOffset = 300.0f;
    private const float m_KernelSpeed = 200.0f;

    private int m_GodPowerGUID;
    private int m_SkillGUID;

    private bool m_IsCasted;
    private bool m_DoingDamage;

    /// <summary>
    /// Both dictionaries only serve as sets, with key and value equal, so a collider that overlaps
    /// the kernel on many physics steps is damaged once.
    /// </summary>
    private Dictionary<int, int> m_HitTroops; // troop collider instanceID
    private Dictionary<int, int> m_HitBuildings; // building collider instanceID

    private Vector3 m_TargetPosA;
    private Vector3 m_TargetPosB;
    private GameObject m_ProgressEffect;
    private GameObject m_FlameEffect;
    private GameObject m_KernelEffect;
    private GameObject m_HitEffect;
    private GameObject m_Indicator;

    /// <summary>
    /// After a cast sets the intensity to 0, Update adds this value each frame until it reaches the
    /// maximum of 4, which takes 4 / 0.005 = 800 frames.
    /// </summary>
    private float m_ShakeDecay = 0.005f;
    private float m_ShakeMaxIntensity = 4.0f;
    private float m_ShakeIntensity;
    private Vector3 m_CameraOriginPosition;

    private ReplayKeyData m_ReplayKeyData;
    private List<int> m_ReplayTargetList;
    private int m_ReplayTargetListIndex;

    /// <summary>
    /// The key as returned by the combat manager. DoDamage appends hit IDs to its target list, so
    /// it must be set before damage starts, which happens only outside replay mode.
    /// </summary>
    private ReplayKeyData m_ReplayKeyDataRef;

    private void Start()
    {
        // Starting at the maximum keeps Update's shake branch off until a cast lowers the
        // intensity.
        m_ShakeIntensity = m_ShakeMaxIntensity;
        m_HitTroops = new Dictionary<int, int>();
        m_HitBuildings = new Dictionary<int, int>();

        m_Indicator = Instantiate(Resources.Load("Prefabs/Effect/DirectArrow_Icon")) as GameObject;
        m_Indicator.transform.parent = gameObject.transform;
        m_Indicator.name = "GodPowerIndicator";
        m_Indicator.SetActive(false);
    }

    private void Update()
    {
        // Input is read only in live play and only before the cast, so a replay or an already cast
        // stone ignores the mouse.
        if (!Project2App.instance.combatManager.IsReplayMode && !m_IsCasted)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A press on the HUD aborts the whole power and destroys this object, whereas a
                // press on the barrack UI is merely ignored.
                if (GUIHUDFight.instance.IsMouseOnUI())
                {
                    GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_FireStone, 0.1f);
                    Project2App.instance.combatManager.CastingGPFireStone = null;
                    Destroy(gameObject);
                    return;
                }

                if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                {
                    return;
                }

                m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Depth comes from the y coordinate, so lower points sit nearer the camera. For
                // example, y = 500 gives (500 − 10000) × 0.00001 − 0.2 = −0.295.
                m_TargetPosA.z = (m_TargetPosA.y - 10000.0f) * 0.00001f - 0.2f;

                m_Indicator.SetActive(true);

                var setPos = m_TargetPosA;
                // The indicator is drawn at a fixed z in front of the scene rather than at the
                // computed depth.
                setPos.z = -50.0f;
                m_Indicator.transform.position = setPos;

                GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
            }
            else if (Input.GetMouseButton(0) && m_Indicator.activeInHierarchy)
            {
                m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // If the drag point equals A, Normalize would yield a zero vector and B would
                // collapse onto A, so B is nudged by (−3, +2) to give a default direction.
                if (m_TargetPosB.x == m_TargetPosA.x && m_TargetPosB.y == m_TargetPosA.y)
                {
                    m_TargetPosB.x -= 3.0f;
                    m_TargetPosB.y += 2.0f;
                }

                m_TargetPosB.z = (m_TargetPosB.y - 10000.0f) * 0.00001f - 0.2f;

                var diff = m_TargetPosB - m_TargetPosA;
                diff.Normalize();

                // Only the direction of the drag is kept; B is always placed 300 units from A,
                // however far the mouse moved.
                m_TargetPosB = m_TargetPosA + diff * m_KernelOffset;

                // The 90 degree offset aligns the indicator's own pointing axis with the A-to-B
                // angle.
                float rotationAtZ = Mit2DUtility.AngleBetweenPoints(m_TargetPosA, m_TargetPosB) - 90.0f;
                Quaternion q = Quaternion.Euler(0.0f, 0.0f, rotationAtZ);
                m_Indicator.transform.localRotation = q;

                // The cancel area is tested in GUI camera space, not world space, because it
                // belongs to the HUD. Its two renderers are toggled to show whether release would
                // cancel.
                if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition)))
                {
                    GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = false;
                    GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = true;
                }
                else
                {
                    GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = true;
                    GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = false;
                }
            }
            else if (Input.GetMouseButtonUp(0) && m_Indicator.activeInHierarchy)
            {
                // Releasing over the cancel area aborts the cast the same way as pressing on the
                // HUD.
                if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition)))
                {
                    GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
                    GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_FireStone, 0.1f);
                    Project2App.instance.combatManager.CastingGPFireStone = null;
                    Destroy(gameObject);
                    return;
                }

                m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                if (m_TargetPosB.x == m_TargetPosA.x && m_TargetPosB.y == m_TargetPosA.y)
                {
                    m_TargetPosB.x -= 3.0f;
                    m_TargetPosB.y += 2.0f;
                }
                m_TargetPosB.z = (m_TargetPosB.y - 10000.0f) * 0.00001f - 0.2f;

                var diff = m_TargetPosB - m_TargetPosA;
                diff.Normalize();

                m_TargetPosB = m_TargetPosA + diff * m_KernelOffset;

                // Target points must be final before casting, since CastGodPower stores them in
                // the replay key.
                CastGodPower();

                m_Indicator.SetActive(false);
                GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
            }
        }

        if (m_ShakeIntensity < m_ShakeMaxIntensity)
        {
            // The camera jitters around the position saved at cast time by a random offset whose
            // size grows toward 4.
            Camera.main.gameObject.transform.position = m_CameraOriginPosition + Random.insideUnitSphere * m_ShakeIntensity;
            m_ShakeIntensity += m_ShakeDecay;
        }
    }

    private void FixedUpdate()
    {
        if (m_DoingDamage && !Project2App.instance.combatManager.IsReplayMode)
        {
            DoDamage();
        }
    }

    public void Init(int guid)
    {
        S_GodPower_Tmp gpTmp = GameDataDB.GodPowerDB.GetData(guid);

        if (gpTmp == null)
        {
            Debug.Log("無法取得神力樣板資料: " + guid);
            return;
        }

        m_GodPowerGUID = guid;
        m_SkillGUID = gpTmp.SkillTmpID;
    }

    private void CastGodPower()
    {
        m_ReplayKeyData = new ReplayKeyData();

        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)
        {
            Project2App.instance.combatManager.CastingGPFireStone = null;
            Destroy(gameObject);
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_FireStone);
        }

        m_IsCasted = true;

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            m_ReplayKeyData = new ReplayKeyData();
            // The key time is relative to combat start so a replay can fire the cast at the same
            // offset.
            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
            m_ReplayKeyData.guid = m_GodPowerGUID;
            m_ReplayKeyData.targets = new List<int>();
            m_ReplayKeyData.spot = new Vector2(m_TargetPosA.x, m_TargetPosA.y);
            // The direction field holds the computed end point B, not a unit vector; the replay
            // overload reads it back as a position.
            m_ReplayKeyData.direction = new Vector2(m_TargetPosB.x, m_TargetPosB.y);

            m_ReplayKeyDataRef = Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }

        m_ProgressEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneProgressEffect")) as GameObject;
        m_FlameEffect = m_ProgressEffect.transform.Find("Flame").gameObject;
        m_KernelEffect = m_ProgressEffect.transform.Find("Kernel").gameObject;

        Project2App.PlaySoundEffectOneShotByGUID(20240);

        float rotationAtZ = Mit2DUtility.AngleBetweenPoints(m_TargetPosA, m_TargetPosB);
        // The stone enters from the side opposite the travel direction: for an angle within ±90
        // degrees it starts 900 units left of A, otherwise 900 units right, in both cases 1000
        // units above.
        if (Mathf.Abs(rotationAtZ) <= 90.0f)
        {
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, 45.0f);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x - 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }
        else
        {
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, -45.0f);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x + 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }

        // The tween is speed-based, so 1500 is units per second. From (±900, +1000) the fall
        // covers about 1345 units, roughly 0.9 seconds, and then OnGodPowerHit runs.
        m_ProgressEffect.transform.DOMove(m_TargetPosA, 1500.0f, false).SetSpeedBased(true).SetEase(Ease.InCubic).OnComplete(OnGodPowerHit);

        m_CameraOriginPosition = Camera.main.gameObject.transform.position;
        m_ShakeIntensity = 0.0f;
    }

    /// <summary>
    /// Replay entry point: it rebuilds A and B from the recorded key with the same depth formula as
    /// live input, then casts.
    /// </summary>
    public void CastGodPower(ReplayKeyData replayKeyData)
    {
        m_TargetPosA = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, (replayKeyData.spot.y - 10000.0f) * 0.00001f - 0.2f);
        m_TargetPosB = new Vector3(replayKeyData.direction.x, replayKeyData.direction.y, (replayKeyData.direction.y - 10000.0f) * 0.00001f - 0.2f);

        m_ReplayTargetList = replayKeyData.targets;

        CastGodPower();
        // The power ID is derived arithmetically from the GUID. For example, a GUID of 21 gives
        // (21 − 1) / 10 − 1 = 1 with integer division.
        GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)((m_GodPowerGUID - 1) / 10 - 1), 1.0f);
    }

    private void OnGodPowerHit()
    {
        // The camera is restored to its pre-cast spot and the manual shake is stopped before the
        // iTween shake starts.
        Camera.main.gameObject.transform.position = m_CameraOriginPosition;
        m_ShakeIntensity = m_ShakeMaxIntensity;

        m_FlameEffect.SetActive(false);
        m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, 0);

        m_HitEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneHitEffect")) as GameObject;
        m_HitEffect.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10.0f, m_TargetPosA.z - 0.1f);

        iTween.Stop(Camera.main.gameObject);
        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(15.0f, 15.0f, 15.0f), "time", 1.2f));

        // The whole progress effect, kernel included, now moves from A to B; DoDamage follows the
        // kernel's position along this path.
        m_ProgressEffect.transform.DOMove(m_TargetPosB, m_KernelSpeed, false).SetSpeedBased(true).SetEase(Ease.InOutQuint).OnComplete(OnGodPowerEnd);

        Project2App.PlaySoundEffectOneShotByGUID(20241);
        Project2App.PlaySoundEffectOneShotByGUID(20242);

        Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);

        // Damage is switched on only if combat has not ended; FixedUpdate then calls DoDamage
        // every physics step until OnGodPowerEnd.
        if (Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_End)
        {
            m_DoingDamage = true;
        }

        if (Project2App.instance.combatManager.IsReplayMode && m_ReplayTargetList != null)
        {
            // Recorded targets are spread evenly over 1.5 seconds. For example, three targets give
            // an interval of 0.5 seconds.
            float intervalSec = 1.5f / (float)m_ReplayTargetList.Count;
            InvokeRepeating("DoReplayDamage", 0.0001f, intervalSec);
            m_ReplayTargetListIndex = 0;
        }
    }

    private void DoDamage()
    {
        Vector2 kernelPos = new Vector2(m_KernelEffect.transform.position.x, m_KernelEffect.transform.position.y);

        Collider2D[] hits = Physics2D.OverlapCircleAll(kernelPos, m_KernelRadius);

        for (int i = 0; i < hits.Length; ++i)
        {
            if (hits[i].gameObject.tag == "DefenseSideTroop")
            {
                int instID = hits[i].GetInstanceID();

                if (!m_HitTroops.ContainsKey(instID))
                {
                    m_HitTroops.Add(instID, instID);

                    // The AITroops component sits two levels above the troop collider, whereas a
                    // building's component sits on the collider's direct parent.
                    AITroops ai = hits[i].transform.parent.parent.GetComponent<AITroops>();
                    ai.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);

                    // Troop GUIDs are recorded as they are, while buildings are offset by 1000.
                    // DoReplayDamage uses the value above 999 to tell the two apart and subtracts
                    // the offset again.
                    m_ReplayKeyDataRef.targets.Add(ai.m_GUID);
                }
            }
            else if (hits[i].gameObject.tag == "DefenseSideBuilding")
            {
                int instID = hits[i].GetInstanceID();

                if (!m_HitBuildings.ContainsKey(instID))
                {
                    m_HitBuildings.Add(instID, instID);

                    Building bd = hits[i].transform.parent.gameObject.GetComponent<Building>();

                    if (bd != null)
                    {
                        bd.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);

                        m_ReplayKeyDataRef.targets.Add(bd.m_GUID + 1000);
                    }
                }
            }
        }
    }

    private void OnGodPowerEnd()
    {
        m_DoingDamage = false;

        // The delay lets the effect linger briefly before it and this object are destroyed.
        Invoke("DisableProgressEffect", 0.5f);
    }

    private void DisableProgressEffect()
    {
        m_ProgressEffect.SetActive(false);
        Destroy(m_ProgressEffect);

        // Clearing the manager's reference before destruction keeps it from pointing at a
        // destroyed power.
        Project2App.instance.combatManager.CastingGPFireStone = null;
        Destroy(gameObject);
    }

    private void DoReplayDamage()
    {
        // Each tick damages one recorded target in recorded order; the first tick after the list
        // is used up stops the repeat.
        if (m_ReplayTargetListIndex < m_ReplayTargetList.Count)
        {
            if (m_ReplayTargetList[m_ReplayTargetListIndex] > 999)
            {
                // building
                Building building = Project2App.instance.mapManager.FindBuilding(m_ReplayTargetList[m_ReplayTargetListIndex] - 1000);
                building.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
            }
            else
            {
                // troopsAI
                AITroops ai = Project2App.instance.combatManager.FindDefenseTroopsAI(m_ReplayTargetList[m_ReplayTargetListIndex]);
                ai.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
            }

            ++m_ReplayTargetListIndex;
        }
        else
        {
            CancelInvoke("DoReplayDamage");
        }
    }
}
