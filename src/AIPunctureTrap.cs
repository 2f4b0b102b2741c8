/*
 * Runs a trap that fires on a fixed timer rather than on contact. Active repeats Trigger every
 * TriggerInterval milliseconds, and Trigger plays its clip and records a replay key with an empty
 * target list. The clip's "hit" frame event calls CastSkill to attack the troops standing on the
 * trap. In live mode, CastSkill adds each troop it hits to that key's targets. In replay mode the
 * timer isn't started, and attacks go to the GUIDs given by SetReplayTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIPunctureTrap : AITrap 
{
    /// <summary>
    /// Time of the last Trigger, used by DePause to keep the timer's phase.
    /// </summary>
    private float m_TrigerTime;

    public void Init(int guid)
    {
        base.Init(guid);
        m_Animator.AnimationEventTriggered += AnimationEventHandler;
        m_Animator.AnimationCompleted += AnimationCompletedHandler;
    }

    public void Active()
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            float repeatRate = m_Templete.TriggerInterval / 1000.0f;
            // The first call also waits a full interval, so 2000 ms fires at 2, 4 and 6 seconds
            // after activation.
            InvokeRepeating("Trigger", repeatRate, repeatRate);
            m_TrigerTime = Time.time;
        }

        m_State = ENUM_TrapState.ENUM_Trap_Active;
    }

    public void Stop()
    {
        CancelInvoke();
    }

    public void Pause(float duration)
    {
        m_Trap.CombatPause(duration);
        m_PauseTime = Time.time;
        CancelInvoke();
        m_Animator.Pause();
        Invoke("DePause", duration);
    }

    public void DePause()
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            float repeatRate = m_Templete.TriggerInterval / 1000.0f;
            // Example: interval 3000, last trigger at t=20 and pause at t=21 make the next trigger
            // come 2 seconds after resuming, then every 3.
            float timerDelta = repeatRate - (m_PauseTime - m_TrigerTime);
            InvokeRepeating("Trigger", timerDelta, repeatRate);
        }

        m_Animator.Resume();
    }

    public void Trigger()
    {
        m_TrigerTime = Time.time;

        m_Animator.Play("Trigger");

        if (m_Skill.Touch_Sound != null)
        {
            SoundEffect.PlayOneShot(m_Skill.Touch_Sound);
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            m_ReplayKeyData = new ReplayKeyData();
            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap;
            m_ReplayKeyData.guid = m_GUID;
            m_ReplayKeyData.targets = new List<int>();
            // The returned key is kept so that CastSkill can append the troops it hits afterwards.
            m_ReplayKeyDataRef = Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }
    }

    private void CastSkill()
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            List<AITroops> onTrapTroops = GetOnTrapTroops();
            for (int i = 0; i < onTrapTroops.Count; ++i)
            {
                // Only troops whose citizen template the skill may affect are attacked and
                // recorded.
                if (AITroops.CheckSkillEffectCitizen(m_Skill, onTrapTroops[i].m_CitizenTemplete))
                {
                    onTrapTroops[i].BeAttack(ENUM_AttackerType.ENUM_AttackerType_Trap, m_GUID, m_Skill.GUID, false, 1.0f);
                    m_ReplayKeyDataRef.targets.Add(onTrapTroops[i].m_GUID);
                }
            }
        }
        else
        {
            // Without a replay target list nothing is attacked, and GUIDs whose troop is no longer
            // found are skipped.
            if (m_ReplayTargetList != null)
            {
                for (int i = 0; i < m_ReplayTargetList.Count; ++i)
                {
                    AIOffenseTroops troops = Project2App.instance.combatManager.FindOffenseTroopsAI(m_ReplayTargetList[i]);
                    if (troops != null)
                    {
                        troops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Trap, m_GUID, m_Skill.GUID, false, 1.0f);
                    }
                }
            }
        }
    }

    public void SetReplayTarget(List<int> targets)
    {
        m_ReplayTargetList = targets;
    }

    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        string eventName = clip.GetFrame(frameNum).eventInfo;
        switch (eventName)
        {
            // The hit lands on a frame event, not when Trigger is called, so damage follows the
            // animation.
            case "hit":
                CastSkill();
                break;

            default:
                break;
        }
    }

    private void AnimationCompletedHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        switch (clip.name)
        {
            case "Trigger":
                m_Animator.Play("Idle");
                break;

            default:
                break;
        }
    }
}
