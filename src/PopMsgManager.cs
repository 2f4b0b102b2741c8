/*
 * Queues pop-up message objects and shows one every m_ShowUpGapDuration seconds. Each new message
 * pushes the visible ones up by m_PushUpY, fades in, fades out shortly before m_ShowUpDuration and
 * is then destroyed. With three messages added together and the default values, they appear at 0,
 * 0.5 and 1.0 seconds, so by the third one the first has risen 100 units. The repeating
 * ShowMsgObject call starts with the first add and stops once no visible message remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PopMsgManager : MonoBehaviour
{
    List<GameObject> m_MsgObjectList;
    public float m_ShowUpDuration = 3.0f;
    public float m_ShowUpGapDuration = 0.5f;
    public float m_PushUpDuration = 0.2f;
    public float m_FadeDuration = 0.2f;
    public float m_PushUpY = 50;

    List<GameObject> m_MsgObjectWaitList;
    // Use this for initialization

    protected virtual void Awake()
    {
        this.m_MsgObjectList = new List<GameObject>();
        this.m_MsgObjectWaitList = new List<GameObject>();
    }
    public void AddMsgObject(GameObject msgObject)
    {
        m_MsgObjectWaitList.Add(msgObject);
        msgObject.SetActive(false);

        // When no repeat is scheduled, the first message is shown immediately instead of waiting
        // one gap.
        if (this.IsInvoking("ShowMsgObject") == false)
        {
            this.ShowMsgObject();
            InvokeRepeating("ShowMsgObject", m_ShowUpGapDuration, m_ShowUpGapDuration);
        }
    }

    void ShowMsgObject()
    {
        if (m_MsgObjectWaitList.Count > 0)
        {
            // Older messages are pushed up before the new one is added, so the new one keeps its
            // start position.
            PushUpMsg();
            var msg = m_MsgObjectWaitList[0];
            msg.SetActive(true);
            msg.transform.parent = this.gameObject.transform;
            // Every message starts at the same local spot under this manager; only the push-ups
            // separate them.
            msg.transform.localPosition = new Vector3(0, 0, -420);
            m_MsgObjectList.Add(msg);
            m_MsgObjectWaitList.RemoveAt(0);
            this.FadeIn(msg);
            // With the defaults the fade-out starts at 3.0 - 0.2 = 2.8 seconds, so it ends just as
            // the 3.0 second destroy runs.
            StartCoroutine(DoForCommon(this.FadeOut, msg, m_ShowUpDuration - m_FadeDuration));
            StartCoroutine(DoForCommon(this.DestoryCallback, msg, m_ShowUpDuration));
        }
    }
  
 

    void FadeIn(GameObject msgObject)
    {

        var spriteList = msgObject.transform.GetComponentsInChildren<tk2dBaseSprite>();

        for (int i = 0; i < spriteList.Length; i++)
        {
            var sprite = spriteList[i];
            Color color = sprite.color;
            // The original alpha is saved before it is set to 0, so the fade ends at the colour's
            // own alpha rather than at 1.
            Color color2 = sprite.color;
            color.a = 0f;
            sprite.color = color;
            DG.Tweening.DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, color2.a, m_FadeDuration);
        }

        var textMeshList = msgObject.transform.GetComponentsInChildren<TextMesh>();

        for (int i = 0; i < textMeshList.Length; i++)
        {
            var text = textMeshList[i];

            Color color = text.color;
            Color color2 = text.color;
            color.a = 0f;
            text.color = color;
            DG.Tweening.DOTween.ToAlpha(() => text.color, x => text.color = x, color2.a, m_FadeDuration);
        }

    }
    public void FadeOut(GameObject msgObject)
    {
        var spriteList = msgObject.transform.GetComponentsInChildren<tk2dBaseSprite>();

        for (int i = 0; i < spriteList.Length; i++)
        {
            var sprite = spriteList[i];
            DG.Tweening.DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, m_FadeDuration);
        }

        var textMeshList = msgObject.transform.GetComponentsInChildren<TextMesh>();

        for (int i = 0; i < textMeshList.Length; i++)
        {
            var text = textMeshList[i];
            DG.Tweening.DOTween.ToAlpha(() => text.color, x => text.color = x, 0f, m_FadeDuration);
        }
    }
    void PushUpMsg()
    {
        foreach (var msg in m_MsgObjectList)
        {
            msg.transform.DOLocalMoveY(msg.transform.localPosition.y + m_PushUpY, m_PushUpDuration);
        }
    }

    public void DestoryCallback(GameObject msgObject)
    {
        m_MsgObjectList.Remove(msgObject);
        // Once the last visible message is gone the repeating call is cancelled, and the next
        // AddMsgObject starts it again.
        Destroy(msgObject);

        if (m_MsgObjectList.Count == 0)
        {
            CancelInvoke("ShowMsgObject");
        }
    }

    void StartCoroutineForCommon(System.Action<GameObject> pCB, GameObject msgObject, float waitTime = 0)
    {
        StartCoroutine(DoForCommon(pCB, msgObject, waitTime));
    }

    IEnumerator DoForCommon(System.Action<GameObject> pCB, GameObject msgObject, float waitTime = 0)
    {
        // With a wait of 0 nothing is yielded, so the callback runs inside the StartCoroutine call
        // itself.
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }

        pCB(msgObject);
    }
}
