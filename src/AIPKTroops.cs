/// <summary>
/// Drives one unit in a PK battle through a state machine of seeking, moving, attacking and dying,
/// with timed steps run by MonoBehaviour Invoke calls keyed by method name. Init must run first to
/// bind the side, citizen data and IFF marker. InitPosition then places the unit hidden, and
/// BeginCombat shows it and starts a polling search. Troop units search the other side's list for
/// the nearest reachable enemy, while Assist units search their own side for a partner. Once Update
/// finds the target in range, each round runs BeforeAttackTargetTroops, StartCastSkill,
/// StartAttackTargetTroops, DoAttackTargetTroops and EndAttackTargetTroops, and the last one
/// schedules the next StartCastSkill. m_State, m_TargetTroops and m_LastTargetTroops are shared by
/// all of these callbacks and are checked again at each delayed step.
/// </summary>
public class AIPKTroops : AITroops {
	/// <summary>
	/// Stays false until BeginCombat runs. Seeking skips enemies that are not yet sent, so units
	/// placed but not launched cannot be targeted.
	/// </summary>
	private bool m_BeSent;
    public AIPKTroops()
    {
    }
    
    /// <summary>
    /// Gates the callbacks. Update acts only in MoveToTargetTroops, animation hits land only in
    /// AttackTargetTroops, and StartSeeking does nothing in Dead or Pause.
    /// </summary>
    public ENUM_PKTroopsState m_State { get; protected set; }
    public Troops m_TroopsData { get; private set; }
    public bool IsBeSent { get {
        return this.m_BeSent;
    } }
    /// <summary>
    /// The defense side reads its citizen data from pkManager's DefenseSideRoleData, and any other
    /// side reads the local role. If either lookup by guid gives null, the method logs and returns
    /// before the handler, the base Init and the IFF marker are set up.
    /// </summary>
    public void Init(ENUM_SIDE side, int guid, Troops troopsData, int troopsID)
    {
        this.m_Side = side;
        this.m_TroopsID = troopsID;
        this.m_BeSent = false;
        this.m_TroopsData = troopsData;
        this.m_IsPKTroops = true;
        C_RoleDataEx role = null;
        if (side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            role = Project2App.instance.pkManager.DefenseSideRoleData;
        }
        else
        {
            role = Project2App.instance.roleSystem.GetRoleData();
        }
        
        this.m_CitizenData = role.citizenData[guid];
        if (this.m_CitizenData == null)
        {
            UnityEngine.Debug.LogError("m_CitizenData == null");
            return;
        }
        
        // Called before tempCitizenData is read, so the temp entry for this guid is taken after
        // SetCitizenAttr has run.
        role.SetCitizenAttr(guid, false);
        this.m_TempCitizenData = role.tempCitizenData[guid];
        if (this.m_TempCitizenData == null)
        {
            UnityEngine.Debug.LogError("m_TempCitizenData == null");
            return;
        }
        
        // Frame events named in the clips ("hit", "fire", "deadskill") reach AnimationEventHandler
        // through this subscription, so damage timing follows the animation.
        base.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.AnimationEventHandler);
        // The two-argument Init runs after the side, data and flags above are set.
        this.Init(guid, troopsID);
        this.m_UIIFFGraphic = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Agent/TroopsIFF") as UnityEngine.GameObject);
        this.m_UIIFFGraphic.transform.parent = base.transform;
        this.m_UIIFFGraphic.transform.localPosition = new UnityEngine.Vector3(0, 54, 0.0001f);
        // Any AI type other than Assist is turned into Troop. After this, only two behaviours
        // remain: Troop hunts enemies and Assist seeks partners.
        if (this.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            this.m_AIType = ENUM_AIType.ENUM_AIType_Troop;
        }
        
        // The defense side gets the defense IFF sprite and the enemy-coloured HP bar; every other
        // side gets the offense sprite.
        if (side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            this.m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFDefense");
            base.gameObject.transform.Find("HPBar/Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().SetSprite("HPBar_Foreground_Enemy");
        }
        else
        {
            this.m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFOffense");
        }
    }
    /// <summary>
    /// If base placement fails, this returns false and changes nothing. On success, the sprite and
    /// IFF marker stay hidden until BeginCombat, and each side faces the other (defense BR, offense
    /// UL).
    /// </summary>
    public bool InitPosition(int x, int y)
    {
        if (base.InitPosition(x, y) == false)
        {
            return false;
        }
        
        base.gameObject.renderer.enabled = false;
        this.m_UIIFFGraphic.renderer.enabled = false;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            this.m_Animator.Play("Idle-BR");
        }
        else
        {
            this.m_Animator.Play("Idle-UL");
        }
        
        return true;
    }
    /// <summary>
    /// Runs each frame but works only while chasing. A Troop drops a target that is missing, dead
    /// or invisible and searches again. An Assist ignores invisibility, because it chases allies.
    /// </summary>
    private void Update()
    {
        if (this.m_State != ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops)
        {
            return;
        }
        
        if (this.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0 || this.m_TargetTroops.Invisible)
            {
                this.m_TargetTroops = null;
                this.StartSeeking();
                return;
            }
        }
        else if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0)
        {
            this.StartSeekingPartner();
            return;
        }
        
        // In range: killing the move tween and any pending BeginMove stops the unit where it
        // stands before the attack round starts.
        if (this.IsTargetInAttackRange())
        {
            DG.Tweening.ShortcutExtensions.DOKill(base.transform, false);
            base.CancelInvoke("BeginMove");
            this.BeforeAttackTargetTroops();
        }
        else if (this.m_Idle)
        {
            this.StartMoveToTargetTroops(this.m_TargetTroops);
        }
    }
    /// <summary>
    /// The "hit" and "fire" events count only during an attack, so a clip still playing after the
    /// unit retargets does no damage. The "deadskill" event fires in any state.
    /// </summary>
    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        switch (clip.GetFrame(frameNum).eventInfo)
        {
            case "hit":
                if (this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
                {
                    // Removing the last two characters turns a name like "Skill1-UL" into
                    // "Skill1-", the prefix HitTargetTroops maps to a skill.
                    this.HitTargetTroops(clip.name.Substring(0, clip.name.Length - 2));
                }
                break;
            case "fire":
                if (this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
                {
                    this.FireProjectile(false);
                }
                break;
            case "deadskill":
                this.DoDeadSkillAttack();
                break;
        }
    }
    /// <summary>
    /// Makes the hidden unit visible and starts the search that fits its AI type. From this point
    /// other units' Seeking can pick it as a target.
    /// </summary>
    public void BeginCombat()
    {
        base.gameObject.renderer.enabled = true;
        this.m_UIIFFGraphic.renderer.enabled = true;
        if (this.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            this.StartSeeking();
        }
        else
        {
            this.StartSeekingPartner();
        }
        
        this.m_BeSent = true;
    }
    /// <summary>
    /// The state is set before the base move starts, so Update and ReachDestination already see
    /// MoveToTargetTroops while the move runs.
    /// </summary>
    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        this.m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops;
        base.StartMoveToTargetTroops(targetTroops);
    }
    /// <summary>
    /// On arrival the move is issued again toward the same target, which may have moved. The chase
    /// ends only when Update finds the target in range.
    /// </summary>
    protected override void ReachDestination()
    {
        if (this.m_State != ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops)
        {
            return;
        }
        
        this.StartMoveToTargetTroops(this.m_TargetTroops);
    }
    /// <summary>
    /// A dead or paused unit never resumes searching through this path.
    /// </summary>
    private void StartSeeking()
    {
        if (this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Dead || this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Pause)
        {
            return;
        }
        
        this.m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_Seeking;
        // Cancelling first keeps only one Seeking loop running if this is called while a search is
        // already active.
        base.CancelInvoke("Seeking");
        base.InvokeRepeating("Seeking", 0.05f, 0.05f);
        // With fewer than two path nodes there is no last step to face along, so each side faces
        // the enemy's default direction. Otherwise the unit faces along the second-to-last node's
        // direction.
        if (this.m_PathNodes.Count < 2)
        {
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                this.PlayAnimation(eDirection.DIR_SE, "Idle");
            }
            else
            {
                this.PlayAnimation(eDirection.DIR_NW, "Idle");
            }
        }
        else
        {
            this.PlayAnimation(this.m_PathNodes[this.m_PathNodes.Count - 2].dir, "Idle");
        }
    }
    /// <summary>
    /// Polls every 0.05 s until it finds a target. A candidate must be sent, alive and visible, and
    /// a unit with FlyTarget 0 skips Air-form enemies.
    /// </summary>
    private void Seeking()
    {
        System.Collections.Generic.List<Troops> targetList = null;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            targetList = Project2App.instance.pkManager.OffenseTroops;
        }
        else if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            targetList = Project2App.instance.pkManager.DefenseTroops;
        }
        
        AIPKTroops nearest = null;
        int minDistance = 999999;
        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i].gameObject == null)
            {
                continue;
            }
            
            AIPKTroops troops = targetList[i].gameObject.GetComponent<AIPKTroops>();
            if (troops.IsBeSent && troops.m_TempCitizenData.hp > 0 && !troops.Invisible)
            {
                bool canTarget = true;
                if (this.m_CitizenTemplete.FlyTarget == 0 && troops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
                {
                    canTarget = false;
                }
                
                if (canTarget)
                {
                    bool found = Project2App.instance.pkManager.AStarFindPath(this.m_X, this.m_Y, troops.m_X, troops.m_Y);
                    if (!found)
                    {
                        continue;
                    }
                    
                    // Distance is the number of steps on the A* path. For example, a 6-node path
                    // gives 5. The comparison is strict, so on a tie the earlier list entry is
                    // kept, and unreachable units are never chosen.
                    int distance = Project2App.instance.pkManager.GetAStarPath().Count - 1;
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearest = troops;
                    }
                }
            }
        }
        
        // With no candidate the repeating invoke stays active, so the next poll tries again.
        if (nearest != null)
        {
            DG.Tweening.ShortcutExtensions.DOKill(base.transform, false);
            base.CancelInvoke("Seeking");
            this.StartMoveToTargetTroops(nearest);
        }
    }
    /// <summary>
    /// Checks the target once more before the round starts, since it may have died or gone
    /// invisible during the move. The actual cast is delayed 0.1 s.
    /// </summary>
    protected override void BeforeAttackTargetTroops()
    {
        if (this.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                this.m_TargetTroops = null;
                this.StartSeekingPartner();
                return;
            }
        }
        else if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0 || this.m_TargetTroops.Invisible)
        {
            this.m_TargetTroops = null;
            this.StartSeeking();
            return;
        }
        
        this.m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops;
        base.BeforeAttackTargetTroops();
        base.Invoke("StartCastSkill", 0.1f);
    }
    /// <summary>
    /// An Assist first retargets to the weakest partner in seek range, counting other Assists as
    /// well. If that partner is dead it searches again, and if it is out of range it chases before
    /// casting.
    /// </summary>
    protected void StartCastSkill()
    {
        if (this.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            this.SeekingBeAssistPartner(false);
            if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                this.StartSeekingPartner();
                return;
            }
            
            if (!this.IsTargetInAttackRange())
            {
                this.StartMoveToTargetTroops(this.m_TargetTroops);
                return;
            }
        }
        else if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0 || this.m_TargetTroops.Invisible)
        {
            this.m_TargetTroops = null;
            this.StartSeeking();
            return;
        }
        
        int skillID = this.DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
        this.m_SkillCurrent = GameDataDB.SkillDB.GetData(skillID);
        if (this.m_SkillCurrent == null)
        {
            UnityEngine.Debug.LogError("m_SkillCurrent  == null");
            return;
        }
        
        if (this.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            // Self-targeted skills (Touch_Target 0 and 4) set the current target aside in
            // m_LastTargetTroops. HitTargetTroops puts it back after the effect lands.
            if (this.m_SkillCurrent.Touch_Target == 0 || this.m_SkillCurrent.Touch_Target == 4)
            {
                this.m_LastTargetTroops = this.m_TargetTroops;
                this.m_TargetTroops = this;
            }
        }
        else if (this.m_AIType == ENUM_AIType.ENUM_AIType_Assist && this.m_TargetTroops.m_TempCitizenData.hp >= this.m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
        {
            this.EndAttackTargetTroops();
            this.SeekingBeAssistPartner(true);
            return;
        }
        
        // Only skills with a charge delay play the Charge animation and effect first.
        if (this.m_SkillCurrent.Spell_DelayTime > 0)
        {
            this.PlayAnimation(this.AngleBetweenTargetTroops(), "Charge");
            this.PlayChargeEffect();
        }
        
        // Spell_DelayTime is in milliseconds. For example, 500 gives a 0.5 s charge before the
        // attack starts.
        base.Invoke("StartAttackTargetTroops", this.m_SkillCurrent.Spell_DelayTime / 1000f);
    }
    /// <summary>
    /// Checks the target once more after the charge delay, since the target may have died or gone
    /// invisible while charging.
    /// </summary>
    private void StartAttackTargetTroops()
    {
        if (this.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                this.m_TargetTroops = null;
                this.StartSeekingPartner();
                return;
            }
        }
        else if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0 || this.m_TargetTroops.Invisible)
        {
            this.m_TargetTroops = null;
            this.StartSeeking();
            return;
        }
        
        this.DoAttackTargetTroops();
    }
    /// <summary>
    /// Repeats the base attack Touch_AttackCount times, Touch_AttackDelay ms apart. For example, a
    /// count of 3 and a delay of 200 attack at 0, 0.2 and 0.4 s, then the round closes. The counter
    /// goes back to 0 when the round completes or when the target disappears.
    /// </summary>
    protected void DoAttackTargetTroops()
    {
        if (this.m_TargetTroops == null)
        {
            this.m_RepeatAttackCount = 0;
            this.EndAttackTargetTroops();
            if (this.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
            {
                this.StartSeekingPartner();
            }
            else
            {
                this.StartSeeking();
            }
            return;
        }
        
        base.DoAttackTargetTroops();
        this.m_RepeatAttackCount++;
        if (this.m_RepeatAttackCount >= this.m_SkillCurrent.Touch_AttackCount)
        {
            this.m_RepeatAttackCount = 0;
            this.EndAttackTargetTroops();
        }
        else
        {
            base.Invoke("DoAttackTargetTroops", this.m_SkillCurrent.Touch_AttackDelay / 1000f);
        }
    }
    /// <summary>
    /// Counts the round even when the target is gone. A Touch_Target 3 skill whose target has left
    /// range starts a chase instead of waiting.
    /// </summary>
    private void EndAttackTargetTroops()
    {
        this.m_AttackCounter++;
        if (this.m_TargetTroops == null)
        {
            return;
        }
        
        if (!this.IsTargetInAttackRange() && this.m_SkillCurrent.Touch_Target == 3)
        {
            this.StartMoveToTargetTroops(this.m_TargetTroops);
            return;
        }
        
        float invokeTime;
        // The cooldown is the round length scaled by 100/attackSpeed. For example, delay 200 and
        // count 3 give 0.6 s, and an attackSpeed of 150 makes it 0.4 s. With an attackSpeed of 0
        // or less, the unscaled 0.6 s is used.
        if (this.m_TempCitizenData.citizenAttr.final.attackSpeed > 0f)
        {
            invokeTime = this.m_SkillCurrent.Touch_AttackDelay * this.m_SkillCurrent.Touch_AttackCount / 1000f * (100f / (float)this.m_TempCitizenData.citizenAttr.final.attackSpeed);
        }
        else
        {
            invokeTime = this.m_SkillCurrent.Touch_AttackDelay * this.m_SkillCurrent.Touch_AttackCount / 1000f;
        }
        
        // Cancelling first keeps only one pending StartCastSkill, even if another path has already
        // scheduled one.
        base.CancelInvoke("StartCastSkill");
        base.Invoke("StartCastSkill", invokeTime);
        // These two values let ReCalculateAttackInvokeTime work out how much of this wait is left
        // when a buff changes speed.
        this.m_lastAttackTime = UnityEngine.Time.time;
        this.m_lastAttackTimeInterval = invokeTime;
    }
    /// <summary>
    /// The clip prefix picks the normal, probability or HP skill. The area effect on other units
    /// runs first, and then the main target is handled by Touch_Target.
    /// </summary>
    private void HitTargetTroops(string clipName)
    {
        S_Skill_Tmp skill = null;
        switch (clipName)
        {
            case "Attack-":
                skill = this.m_SkillNormal;
                break;
            case "Skill1-":
                skill = this.m_SkillProbability;
                break;
            case "Skill2-":
                skill = this.m_SkillHP;
                break;
        }
        
        if (this.m_TargetTroops != null)
        {
            this.RangeAttack(skill);
        }
        // If the target is gone or dead after the area pass, a heal skill goes back to the target
        // that was set aside, and nothing more is applied.
        if (this.m_TargetTroops == null || this.m_TargetTroops.m_TempCitizenData.hp <= 0)
        {
            if (skill.Touch_Target == 1)
            {
                this.m_TargetTroops = this.m_LastTargetTroops;
            }
            return;
        }
        
        if (skill.Touch_Target == 3)
        {
            this.m_TargetTroops.PlayTouchEffect(skill.GUID);
            // When BeAttack returns true, the pending cast is cancelled and the unit looks for a
            // new enemy.
            if (this.m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skill.GUID, false, 1f))
            {
                base.CancelInvoke("StartCastSkill");
                this.m_TargetTroops = null;
                this.StartSeeking();
            }
        }
        else if (skill.Touch_Target == 1)
        {
            // A heal (Touch_Target 1) applies only to a unit on this side. Any other target is
            // dropped with nothing applied.
            if (this.m_TargetTroops.m_Side != this.m_Side)
            {
                this.m_TargetTroops = null;
                return;
            }
            
            if (this.m_TargetTroops != null)
            {
                this.m_TargetTroops.PlayTouchEffect(skill.GUID);
                this.m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skill.GUID, false);
            }
            
            this.m_TargetTroops = this.m_LastTargetTroops;
        }
        else if (skill.Touch_Target == 0 || skill.Touch_Target == 4)
        {
            // The target is stashed only when it is not already this unit, so a self-target set in
            // StartCastSkill keeps the real target stored.
            if (this.m_TargetTroops != this)
            {
                this.m_LastTargetTroops = this.m_TargetTroops;
                this.m_TargetTroops = this;
            }
            
            this.m_TargetTroops.PlayTouchEffect(skill.GUID);
            if (skill.Touch_Target == 0)
            {
                this.m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skill.GUID, false);
            }
            else if (skill.Touch_Target == 4)
            {
                this.m_TargetTroops.SetInvisible(true);
            }
            
            this.m_TargetTroops = this.m_LastTargetTroops;
        }
    }
    /// <summary>
    /// A kill by a projectile resets the unit the same way as a melee kill in HitTargetTroops.
    /// </summary>
    public void OnProjectileKillTargetTroops()
    {
        base.CancelInvoke("StartCastSkill");
        this.m_TargetTroops = null;
        this.StartSeeking();
    }
    /// <summary>
    /// A Touch_Angle outside 1..360 means the skill has no area part. The main target is skipped
    /// here because HitTargetTroops handles it.
    /// </summary>
    private void RangeAttack(S_Skill_Tmp skillTemplete)
    {
        if (skillTemplete.Touch_Angle <= 0 || skillTemplete.Touch_Angle > 360)
        {
            return;
        }
        
        UnityEngine.Vector3 originalScale = this.m_AttackRangeCollider.transform.localScale;
        // Touch_Range/8 sets the collider scale for the loop. For example, range 40 gives scale 5.
        // The original scale is put back after the loop.
        this.m_AttackRangeCollider.transform.localScale = new UnityEngine.Vector3(skillTemplete.Touch_Range / 8f, skillTemplete.Touch_Range / 8f, 1f);
        System.Collections.Generic.List<Troops> targetList = null;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            targetList = Project2App.instance.pkManager.OffenseTroops;
        }
        else if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            targetList = Project2App.instance.pkManager.DefenseTroops;
        }
        
        // Heals (Touch_Target 1 and 0) act on the unit's own side.
        if (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
        {
            targetList = this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE ? Project2App.instance.pkManager.DefenseTroops : Project2App.instance.pkManager.OffenseTroops;
        }
        
        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i].gameObject == null || targetList[i].gameObject == this.m_TargetTroops.gameObject)
            {
                continue;
            }
            
            AIPKTroops troops = targetList[i].gameObject.GetComponent<AIPKTroops>();
            if (troops.m_TempCitizenData.hp <= 0 || !AITroops.CheckSkillEffectCitizen(skillTemplete, troops.m_CitizenTemplete) || !this.IsTargetInAttackRange(troops))
            {
                continue;
            }
            
            // The cone is centred on the main target and its half-width is half of Touch_Angle.
            // For example, 90 keeps units under 45°. A value of 360 skips the check.
            if (skillTemplete.Touch_Angle != 360)
            {
                float angle = this.AngleBetweenMainAndSecondTarget(this.m_TargetTroops.gameObject, 55, targetList[i].gameObject, 55);
                if (angle >= skillTemplete.Touch_Angle / 2f)
                {
                    continue;
                }
            }
            
            if (skillTemplete.Touch_Target == 3 && targetList[i].gameObject != this.m_TargetTroops.gameObject)
            {
                troops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skillTemplete.GUID, true, 1f);
            }
            else if ((skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0) && targetList[i].gameObject != this.m_TargetTroops.gameObject)
            {
                troops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skillTemplete.GUID, true);
            }
            else if (skillTemplete.Touch_Target == 2)
            {
                troops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, this.m_GUID, skillTemplete.GUID, true, 1f);
            }
        }
        
        this.m_AttackRangeCollider.transform.localScale = originalScale;
    }
    /// <summary>
    /// Pointing the target at itself centres the HP skill's area on this unit and keeps it out of
    /// the area pass.
    /// </summary>
    private void DoDeadSkillAttack()
    {
        this.m_TargetTroops = this;
        this.PlayTouchEffect(this.m_SkillHP.GUID);
        this.RangeAttack(this.m_SkillHP);
    }
    /// <summary>
    /// Clears the target, polls every 0.1 s starting almost at once, and stops the animator before
    /// facing a direction the same way StartSeeking does.
    /// </summary>
    private void StartSeekingPartner()
    {
        this.m_TargetTroops = null;
        this.m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_SeekingPartner;
        base.CancelInvoke("SeekingPartner");
        base.InvokeRepeating("SeekingPartner", 0.0001f, 0.1f);
        this.m_Animator.Stop();
        if (this.m_PathNodes.Count < 2)
        {
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                this.PlayAnimation(eDirection.DIR_SE, "Idle");
            }
            else
            {
                this.PlayAnimation(eDirection.DIR_NW, "Idle");
            }
        }
        else
        {
            this.PlayAnimation(this.m_PathNodes[this.m_PathNodes.Count - 2].dir, "Idle");
        }
    }
    /// <summary>
    /// Picks the nearest reachable ally by A* steps, ties going to the earlier entry. The ally must
    /// not be this unit, must be alive and must have a different AI type, so an Assist never
    /// follows another Assist. Send status is not checked.
    /// </summary>
    private void SeekingPartner()
    {
        System.Collections.Generic.List<Troops> partnerList = null;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            partnerList = Project2App.instance.pkManager.DefenseTroops;
        }
        else if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            partnerList = Project2App.instance.pkManager.OffenseTroops;
        }
        
        AIPKTroops nearest = null;
        int minDistance = 999999;
        for (int i = 0; i < partnerList.Count; i++)
        {
            if (partnerList[i].gameObject == null)
            {
                continue;
            }
            
            AIPKTroops troops = partnerList[i].gameObject.GetComponent<AIPKTroops>();
            if (troops != this && troops.m_TempCitizenData.hp > 0 && troops.m_AIType != this.m_AIType)
            {
                bool found = Project2App.instance.pkManager.AStarFindPath(this.m_X, this.m_Y, troops.m_X, troops.m_Y);
                if (!found)
                {
                    continue;
                }
                
                int distance = Project2App.instance.pkManager.GetAStarPath().Count - 1;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearest = troops;
                }
            }
        }
        
        if (nearest != null)
        {
            DG.Tweening.ShortcutExtensions.DOKill(base.transform, false);
            base.CancelInvoke("SeekingPartner");
            this.StartMoveToTargetTroops(nearest);
        }
    }
    /// <summary>
    /// Picks the own-side ally in seek range with the lowest hp/maxHP. The value starts at 1 and
    /// the comparison is strict, so units at full HP are never chosen. For example, 30/120 = 0.25
    /// beats 0.5. If nothing qualifies, m_TargetTroops is left unchanged and null is returned.
    /// </summary>
    private AIPKTroops SeekingBeAssistPartner(bool isExcludeAssist)
    {
        System.Collections.Generic.List<Troops> partnerList = null;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            partnerList = Project2App.instance.pkManager.DefenseTroops;
        }
        else if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            partnerList = Project2App.instance.pkManager.OffenseTroops;
        }
        
        AIPKTroops weakest = null;
        float minHPRate = 1f;
        for (int i = 0; i < partnerList.Count; i++)
        {
            if (partnerList[i].gameObject == null)
            {
                continue;
            }
            
            AIPKTroops troops = partnerList[i].gameObject.GetComponent<AIPKTroops>();
            if (troops == this || troops.m_TempCitizenData.hp <= 0)
            {
                continue;
            }
            
            if (isExcludeAssist && troops.m_AIType == this.m_AIType)
            {
                continue;
            }
            
            if (this.IsTargetInSeekRange(troops))
            {
                float hpRate = troops.m_TempCitizenData.hp / (float)troops.m_TempCitizenData.citizenAttr.final.maxHP;
                if (hpRate < minHPRate)
                {
                    minHPRate = hpRate;
                    weakest = troops;
                }
            }
        }
        
        if (weakest != null)
        {
            DG.Tweening.ShortcutExtensions.DOKill(base.transform, false);
            this.m_TargetTroops = weakest;
        }
        
        return weakest;
    }
    /// <summary>
    /// Taking damage triggers no state change here. Retargeting happens only through the seek and
    /// attack checks.
    /// </summary>
    protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
    {
    }
    /// <summary>
    /// Stops tweens and every pending invoke, dims the sprite to half alpha and plays Dead. Facing
    /// is kept toward the target only if the unit was attacking another unit.
    /// </summary>
    protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
        DG.Tweening.ShortcutExtensions.DOKill(base.transform, false);
        base.CancelInvoke();
        this.Stop();
        this.m_Sprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
        if (this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
        {
            if (this.m_TargetTroops == null || this.m_TargetTroops == this)
            {
                this.PlayAnimation("Dead");
            }
            else
            {
                this.PlayAnimation(this.AngleBetweenTargetTroops(), "Dead");
            }
        }
        else if (this.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Pause)
        {
            // The animator is resumed first so the Dead clip can play after a pause.
            this.m_Animator.Resume();
            this.PlayAnimation("Dead");
        }
        else
        {
            this.PlayAnimation("Dead");
        }
        
        // The Dead state blocks StartSeeking and the attack-only animation events. pkManager is
        // told which side lost the unit, and the object is destroyed 3 s later.
        this.m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_Dead;
        if (this.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            Project2App.instance.pkManager.OnDefenseTroopsDead(this.m_GUID);
        }
        else
        {
            Project2App.instance.pkManager.OnOffenseTroopsDead(this.m_GUID);
        }
        
        this.HideHPBar();
        base.Invoke("Destroy", 3f);
    }
    /// <summary>
    /// A buff can change attackSpeed, so the pending cast timer is rescaled.
    /// </summary>
    protected override void OnBuff(S_Skill_Tmp skillTmp)
    {
        this.ReCalculateAttackInvokeTime(skillTmp);
    }
    protected override void OnDeBuff(S_Skill_Tmp skillTmp)
    {
        // Setting a large value makes the next Mathf.Min in ReCalculateAttackInvokeTime take the
        // real remaining time.
        this.m_leftTimeInterval = 99999f;
        // A chase in progress is restarted toward the same target. Any other state is left alone.
        if (this.m_State != ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops)
        {
            return;
        }
        
        this.StartMoveToTargetTroops(this.m_TargetTroops);
    }
    /// <summary>
    /// Works only while a StartCastSkill is pending, and replaces it with a new delay.
    /// </summary>
    private void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
    {
        if (this.m_SkillCurrent == null)
        {
            return;
        }
        
        if (!base.IsInvoking("StartCastSkill"))
        {
            UnityEngine.Debug.Log("ReCalculateAttackInvokeTime: StartCastSkill not invoking");
            return;
        }
        
        base.CancelInvoke("StartCastSkill");
        // leftTime is the unfinished part of the last recorded wait.
        float leftTime = this.m_lastAttackTimeInterval - (UnityEngine.Time.time - this.m_lastAttackTime);
        this.m_leftTimeInterval = UnityEngine.Mathf.Min(leftTime, this.m_leftTimeInterval);
        float interval;
        float invokeTime;
        if (this.m_TempCitizenData.citizenAttr.final.attackSpeed > 0f)
        {
            // With attackSpeed above 0, the remaining time is scaled by the ratio of the new to
            // the old interval. For example, a 0.6 s wait with 0.2 s gone leaves 0.4 s, and a new
            // interval of 0.4 s gives 0.4 × 0.4/0.6 ≈ 0.27 s.
            interval = this.m_SkillCurrent.Touch_AttackDelay * this.m_SkillCurrent.Touch_AttackCount / 1000f * (100f / (float)this.m_TempCitizenData.citizenAttr.final.attackSpeed);
            invokeTime = leftTime * (interval / this.m_lastAttackTimeInterval);
        }
        else
        {
            // With attackSpeed of 0 or less, the wait is the buff's Buff_EffectTime in ms plus the
            // smallest remaining time kept since the last debuff.
            interval = skillTmp.Buff_EffectTime / 1000f + this.m_leftTimeInterval;
            invokeTime = interval;
            UnityEngine.Debug.Log("invokeTime: " + invokeTime);
        }
        
        base.Invoke("StartCastSkill", invokeTime);
        // Recording the new start and interval lets a later buff rescale from this point.
        this.m_lastAttackTime = UnityEngine.Time.time;
        this.m_lastAttackTimeInterval = invokeTime;
    }
    /// <summary>
    /// Runs on any enemy death, without checking which enemy died. A unit that is moving or
    /// attacking drops its target and searches again, while a unit already searching keeps its
    /// polling loop.
    /// </summary>
    public void OnEnemyTroopsDead()
    {
        switch (this.m_State)
        {
            case ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops:
            case ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops:
                base.CancelInvoke("StartCastSkill");
                this.m_TargetTroops = null;
                this.StartSeeking();
                break;
        }
    }
    
}
/// <summary>
/// Holds two integer fields, atkPos and citizenGUID.
/// </summary>
public class S_PKAtkCitizen
{
    public int atkPos;
    public int citizenGUID;
    public S_PKAtkCitizen()
    {
    }
    
}
