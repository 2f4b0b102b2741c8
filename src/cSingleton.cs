/*
 * Base behaviour for UI panels. It stores a panel name, shows and hides the panel with optional
 * DOTween scale animations, and plays an open sound at most once per open. It also supplies
 * defaults for the tutorial check and the device back key.
 */
using UnityEngine;
using DG.Tweening;

public class cSingleton : MonoBehaviour 
{
	//1個ui開啟後, 下次回來到運作間需至少需間隔此秒數, (在此時間內不作ui保護)
	[HideInInspector]
	public static float m_BlockDoubleClickTime = 0.25f;
	public const float m_OPEN_SCALETIME = 0.25f;
	public const float m_CLOSE_SCALETIME = 0.25f;
	
	private string m_UIName;
	//ui開啟後,就算有多處呼叫重複開啟, 一個ui開啟只需要一個開啟音效時, 用這變數來辨別
	private bool m_IsPlayingOpenSound = false;
	
	public virtual void SetUIName(string UIName)
	{
		m_UIName = UIName;
	}
	
	public virtual string UIName()
	{
		return m_UIName;
	}
	
	//檢查是實作教學中的提示功能
	public virtual void UserGuideUITip()
	{
		// Only the type names GUIRoot and GUITranslucentMask are skipped; every other panel name
		// is just logged.
		bool NeedCheck = true;
		
		//檢查：UI[GUIRoot]方面請隨意不理?
		if(m_UIName == typeof(GUIRoot).Name)
			NeedCheck = false;
			
		//檢查：UI[GUITranslucentMask]方面請隨意不理?
		if(m_UIName == typeof(GUITranslucentMask).Name)
			NeedCheck = false;
			
		if(NeedCheck == false)
			return;

		Debug.Log(string.Format("教學確認:{0}", m_UIName));
	}
	
	public virtual void Open()
	{
		PlayOpenSound();
		this.gameObject.SetActive(true);
		// Clearing the flag after activation lets the next open play its sound. Within OpenEX, the
		// earlier PlayOpenSound call has already set it, so the second call made by Open stays
		// silent.
		m_IsPlayingOpenSound = false;
		
		UserGuideUITip();
	}
    
	public virtual void OpenEX()
	{
		PlayOpenSound();
		
		// SetUpdate(true) keeps the scale tween running while Time.timeScale is 0, and OpenDone
		// runs when it finishes.
		this.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1),m_OPEN_SCALETIME ).
				From(true).
				SetEase(Ease.OutQuart).
				SetUpdate(true).
				OnComplete(OpenDone);
		Open();
	}
	
	public virtual void OpenEX(float scaleTime)
	{
		this.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1),scaleTime ).
				From(true).
				SetEase(Ease.OutQuart).
				SetUpdate(true).
				OnComplete(OpenDone);
		Open();
	}
	
	public virtual void OpenDone()
	{
		
	}
	
	public virtual void Close()
	{
		this.gameObject.SetActive(false);
		// CloseEX leaves the scale at 1.2, so it is reset here; otherwise the next Open would show
		// the panel enlarged.
		this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1);
	}
	
	public virtual void CloseEX()
	{
		this.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1),m_CLOSE_SCALETIME).
				SetEase(Ease.InQuart).
				SetUpdate(true).
				OnComplete(Close);
	}
	
	public virtual void PlayOpenSound()
	{
		if (!m_IsPlayingOpenSound)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20000);
			
		}
		m_IsPlayingOpenSound = true;
	}
	
	//當手機，按下Return鍵時。
	//當所有UI關閉時，會呼叫GUIRoot的OnDeviceReturnBtnPress()，此函數會呼叫UIStage的OnDeviceReturnBtnPress()
	//然後UIStage的OnDeviceReturnBtnPress()，根據m_StageState狀態把相對應的一些UI關閉
	//若是有些UI的狀態在UIStage並沒有被顯示出來，需要由這些UI實作此函數來單獨的控制
	//一個UI的OnDeviceReturnBtnPress()必須return true或是false，若return false. GUIRoot會繼續呼叫Root UI的OnDeviceReturnBtnPress()!!
	public virtual bool OnDeviceReturnBtnPress()
	{
		Debug.LogWarning("手機的Return鍵按下，[" + UIName() + "]沒有實作OnDeviceReturnBtnPress");
		return false;
	}
}
