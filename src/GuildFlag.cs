/*
 * Sets the three layers of a guild flag (background, frame, icon) by building sprite names from
 * indices. For example, SetFlag(2, 5, 7) selects Flag_T2_BG, Flag_T5_Frame and Flag_T7_Icon.
 */
using UnityEngine;

public class GuildFlag : MonoBehaviour {
    
    public tk2dSprite m_Flag;
    public tk2dSprite m_FlagIcon;
    public tk2dSprite m_FlagFrame;
    
    public void SetFlag(int flag,int frame , int icon)
    {
        SetFlag(flag);
        SetFrame(frame);
        SetIcon(icon);
    }

    public void SetFlag(int flag)
    {
        if (!m_Flag.SetSprite(string.Format("Flag_T{0}_BG", flag)))
        {
        }
    }

    public void SetFrame(int frame)
    {
        if (!m_FlagFrame.SetSprite(string.Format("Flag_T{0}_Frame", frame)))
        {
        }
    }

    public void SetIcon(int icon)
    {
        if (!m_FlagIcon.SetSprite(string.Format("Flag_T{0}_Icon" , icon)))
        {
        }
    }
}
