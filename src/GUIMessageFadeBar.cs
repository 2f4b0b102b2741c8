/*
 * Fades one text message and its background in over 0.15 s. On any mouse press both fade out over
 * 0.15 s before the bar closes. ShowMessage acts only while the bar is inactive, so a message sent
 * while one is visible is dropped, not queued.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/MessageFadeBar")]
public class GUIMessageFadeBar : Singleton<GUIMessageFadeBar>
{

    List<string> m_MessageList;

    public tk2dSlicedSprite m_MsgBG;
    public TextMesh m_MessageText;

    protected virtual void Awake()
    {
         InitPos();
    }

    void Start()
    {
       
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Unity calls Update only while the object is active, so presses close the bar only
            // while it is visible.
            CloseEX();
        }
    }

    public override void CloseEX()
    {
        DOTween.Kill(m_MsgBG.color);
        DOTween.ToAlpha(() => m_MsgBG.color, x => m_MsgBG.color = x, 0.0f, 0.15f);

        DOTween.Kill(m_MessageText.color);
        // Close is tied only to the text fade's completion.
        DOTween.ToAlpha(() => m_MessageText.color, x => m_MessageText.color = x, 0.0f, 0.15f).OnComplete( Close );
    }

    public override void Close()
    {
        base.Close();
    }

    public override void Open()
    {
        base.Open();
        
        DOTween.Kill(m_MsgBG.color);
        m_MsgBG.color = new Color(1, 1, 1, 0);
        DOTween.ToAlpha(() => m_MsgBG.color, x => m_MsgBG.color = x, 1.0f, 0.15f);

        DOTween.Kill(m_MessageText.color);
        Color color = m_MessageText.color;
        color.a = 0;
        m_MessageText.color = color;
        DOTween.ToAlpha(() => m_MessageText.color, x => m_MessageText.color = x, 1.0f, 0.15f);
    }

    public void ShowMessage(string message)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            m_MessageText.text = message;
            Open();
        }
    }



}
