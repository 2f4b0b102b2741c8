/*
 * Base map unit that tracks its tile and size and draws selection and combat-pause effects on its
 * tk2d sprite. Init must run before CombatPause or Flash, since it creates the flash interval list
 * and resets selection state. While the unit is selected, Update pulses the sprite brightness and,
 * right after OnSelect, plays one scale bounce. CombatPause darkens the sprite and schedules Flash
 * so that its blink sequence ends when CombatDePause restores the color.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using System.Text;
using AlvaVia;
using UnityEngine;

public class Unit : MonoBehaviour
{
    protected Tile m_LocatedTile;
    protected int m_SizeX;
    protected int m_SizeY;
    protected bool m_IsOnSelect;
    protected tk2dSpriteAnimator m_Animator;

    private float m_SelectingStartTime;
    private float m_SelectingColor;
    private float m_SelectingSize;

    /// <summary>
    /// Twelve delays in seconds that sum to 1.0; Flash waits each one in turn after setting the
    /// color for that index.
    /// </summary>
    private List<float> m_FlashIntervals;
    private int m_FlashIntervalIndex;

    public Tile LocatedTile
    {
        get { return m_LocatedTile; }
        set { m_LocatedTile = value; }
    }

    public bool IsOnSelect
    {
        get { return m_IsOnSelect; }
    }

    public tk2dSpriteAnimator Animator
    {
        get { return m_Animator; }
    }

    // Use this for initialization
    public void Init(Tile tile)
    {
        m_LocatedTile = tile;
    
        m_IsOnSelect = false;
        m_SelectingStartTime = -1f;
        m_SelectingColor = 1f;
        m_SelectingSize = 1f;

        m_FlashIntervals = new List<float>();
        m_FlashIntervals.Add(0.05f); // 跳到 0% 透明度
        m_FlashIntervals.Add(0.2f);  // 等待
        m_FlashIntervals.Add(0.05f); // 跳到 75% 透明度
        m_FlashIntervals.Add(0.15f); // 等待
        m_FlashIntervals.Add(0.05f); // 跳到 0% 透明度
        m_FlashIntervals.Add(0.15f); // 等待
        m_FlashIntervals.Add(0.05f); // 跳到 75% 透明度
        m_FlashIntervals.Add(0.1f); // 等待
        m_FlashIntervals.Add(0.05f); // 跳到 0% 透明度
        m_FlashIntervals.Add(0.05f); // 等待
        m_FlashIntervals.Add(0.05f); // 跳到 75% 透明度
        m_FlashIntervals.Add(0.05f); // 等待
        m_FlashIntervalIndex = 0;
    }

    // Update is called once per frame
    protected void Update()
    {
        if (m_IsOnSelect == true)
        {
            // Brightness swings between 0.5 and 1.5 at four radians per second while selected.
            m_SelectingColor = Mathf.Sin(Time.time * 4f) * 0.5f + 1f;
            GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(m_SelectingColor, m_SelectingColor, m_SelectingColor, 1f);

            if (m_SelectingStartTime > 0)
            {

                float time = Time.time - m_SelectingStartTime;
                // Scale follows a sine from the selection time and peaks at 1.25. Once the sine
                // turns negative, after about 0.21 seconds (pi/15), scale snaps back to 1 and the
                // bounce ends.
                m_SelectingSize = Mathf.Sin(time * 15f) * 0.25f + 1f;
                if (m_SelectingSize >= 1f)
                {
                    GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(m_SelectingSize, m_SelectingSize, 1f);
                }
                else
                {
                    GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(1f, 1f, 1f);
                    m_SelectingStartTime = -1f;
                }
            }
        }
    }

    public virtual void OnSelect()
    {
        m_IsOnSelect = true;

        m_SelectingStartTime = Time.time;

        Project2App.instance.mapManager.SetOnSelectUnit(this);
    }

    public void DeSelect()
    {
        if (m_IsOnSelect == false)
        {
            return;
        }
        // Restores the default scale and color and cancels any bounce still running.
        GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(1f, 1f, 1f);
        GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1f);
        m_SelectingStartTime = -1f;

        m_IsOnSelect = false;

    }

    public void UpdateLocatedTile(Tile tile)
    {
        m_LocatedTile = tile;
    }

    public void CombatPause(float duration)
    {
        // Cancelling pending calls first lets a new pause restart both timers instead of stacking
        // them.
        CancelInvoke("CombatDePause");
        CancelInvoke("Flash");
        Invoke("CombatDePause", duration);

        m_FlashIntervalIndex = 0;
        // Flash starts one second before the end, and its intervals total one second, so the last
        // blink lands with CombatDePause; e.g. duration 5 gives Flash at 4 and DePause at 5.
        Invoke("Flash", duration - 1f);

        m_Animator.Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
    }

    public void CombatDePause()
    {
        m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
    }

    public void Flash()
    {
        // Only the first step spawns the explosion effect, chosen by size (e.g. "_2x2" for a 2 by
        // 2 unit), and destroys it after 3 seconds.
        if (m_FlashIntervalIndex == 0)
        {
            // 爆破特效
            Vector3 pos = transform.position;
            pos.z += -0.0001f;
            StringBuilder path = new StringBuilder();
            path.Append("Prefabs/Effect/9000020e_");
            path.Append(m_SizeX.ToString());
            path.Append("x");
            path.Append(m_SizeY.ToString());
            GameObject effect = Resources.Load(path.ToString()) as GameObject;
            if (effect == null)
            {
                Debug.LogError("黑霧特效不存在: " + path.ToString());
            }
            else
            {
                GameObject GO = Instantiate(effect) as GameObject;
                GO.transform.position = pos;
                Destroy(GO, 3f);
            }
        }

        // After the twelfth step the color is reset to white and no further Flash is scheduled.
        // Before that, even steps set white and odd steps darken.
        if (m_FlashIntervalIndex == m_FlashIntervals.Count)
        {
            m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            if (m_FlashIntervalIndex%2 == 0)
            {
                m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                m_Animator.Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
            }
            Invoke("Flash", m_FlashIntervals[m_FlashIntervalIndex]);
            ++m_FlashIntervalIndex;
        }
    }
}
