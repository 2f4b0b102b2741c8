/*
 * Base for step-by-step tutorial overlays. Init points each camera anchor under the overlay at the
 * GUI camera and locks the main camera. It hides up to four step buttons and wires each one both
 * to advance the step and to its own virtual handler. It then shows the first button and freezes
 * time. Subclasses override the step handlers and call Unpause, CloseMask or
 * DelayTimeShowUserGuide. That method waits, hides the input mask, optionally freezes time again,
 * and shows a guide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialBase : MonoBehaviour
{
	private int m_NowStep;
	private GameObject m_Mask;
	
	public tk2dUIItem[] m_ButtonSteps = new tk2dUIItem[4]; 
	
	public void Init()
	{
		//設定相機
		tk2dCameraAnchor[] anchor = this.gameObject.transform.GetComponentsInChildren<tk2dCameraAnchor>();
		foreach(tk2dCameraAnchor item in anchor)
		{
			item.AnchorCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		}

		//主相機也鎖定
		m_Mask = transform.FindChild("InputMaskCollider").gameObject;
		Project2App.instance.mit2DSystem.LockMainCamera();
		//介面處理

		for(int i = 0; i < m_ButtonSteps.Length; i++)
		{
			if(m_ButtonSteps[i] == null)
			{
				continue;
			}
			m_ButtonSteps[i].gameObject.SetActive(false);
			// Registered before the per-step handler, so on a click the next button is already
			// shown when the step handler runs.
			m_ButtonSteps[i].OnClickUIItem += SwitchToNowStepButton;
		}
		try
		{
			if(m_ButtonSteps[0] != null)
			{
				m_ButtonSteps[0].OnClickUIItem += OnButtonStep1Click;
			}
			
			if(m_ButtonSteps[1] != null)
			{
				m_ButtonSteps[1].OnClickUIItem += OnButtonStep2Click;
			}
			
			if(m_ButtonSteps[2] != null)
			{
				m_ButtonSteps[2].OnClickUIItem += OnButtonStep3Click;
			}
			
			if(m_ButtonSteps[3] != null)
			{
				m_ButtonSteps[3].OnClickUIItem += OnButtonStep4Click;
			}
		}
		catch
		{
			
		}

		// Slot 0 must be assigned, because it is shown here whatever the null checks above found.
		m_ButtonSteps[0].gameObject.SetActive(true);

		//暫停遊戲
		Time.timeScale = 0.0f;
	}

	//切換到下一個說明按鈕
	protected void SwitchToNowStepButton(tk2dUIItem clickedUIItem)
	{
		// m_NowStep starts at 0, so the first click hides button 0 and shows button 1. A null
		// slot, or passing the last slot, stops the sequence without showing anything.
		m_ButtonSteps[m_NowStep].gameObject.SetActive(false);
		m_NowStep++;
		try
		{
			if(m_ButtonSteps[m_NowStep] == null)
			{
				return;
			}
		}
		catch
		{
			
		}
		
		if(m_NowStep >= m_ButtonSteps.Length)
		{
			return;
		}
		m_ButtonSteps[m_NowStep].gameObject.SetActive(true);
	}

	/// <summary>
	/// 延遲多久秒後顯示教學
	/// </summary>
	/// <param name="GuideID">指定要顯示的UI ID</param>
	/// <param name="delayTime">顯示前等多久</param>
	protected void DelayTimeShowUserGuide(int GuideID, float delayTime, bool freeTime = true)
	{
		StartCoroutine(ShowUserGuide(GuideID, delayTime, freeTime));
	}


	protected IEnumerator ShowUserGuide(int GuideID, float delayTime, bool freeTime)
	{
		// WaitForSeconds counts scaled time, so the delay only elapses while Time.timeScale is
		// above zero.
		yield return new WaitForSeconds(delayTime);
		CloseMask();
		// With freeTime true, the game is frozen again when the guide appears.
		if(freeTime)
		{
			Time.timeScale = 0.0f;
		}
		Singleton<GUIUserGuide>.instance.ShowUserGuide(GuideID);
	}

	protected void Unpause()
	{
		Time.timeScale = 1.0f;
	}

	protected void CloseMask()
	{
		// m_Mask is assigned only in Init, so Init must run before this.
		m_Mask.SetActive(false);
	}

	/// <summary>
	/// Empty by default; subclasses override only the steps they use. For the same click, each
	/// override runs after SwitchToNowStepButton.
	/// </summary>
	protected virtual void OnButtonStep1Click(tk2dUIItem clickedUIItem)
	{
	
	}
	
	protected virtual void OnButtonStep2Click(tk2dUIItem clickedUIItem)
	{
	
	}
	
	protected virtual void OnButtonStep3Click(tk2dUIItem clickedUIItem)
	{
	
	}
	
	protected virtual void OnButtonStep4Click(tk2dUIItem clickedUIItem)
	{
	
	}
}
