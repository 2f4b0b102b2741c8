/*
 * Queues DOTween-driven effects on child objects of a GUI and plays them either together or as a
 * chain. The effects are move, scale, alpha, color, shake and a timed text step. Each Add method
 * finds the child by name and fills a GUI_EffectElement through SetCommonParam, which also
 * attaches an M_GUIEffectFinish component, then appends the element to a list. RunSlideEffectAll
 * resets the elements to their start state and starts them. When a tween completes, the attached
 * component fires the element's callback and, if chaining is on, calls RunSlideEffect with the
 * next ID. Clear removes the attached components and empties the list.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


public class GUISlideEffect
{

	/// <summary>
	/// ID of the element most recently started by RunEffect. During a chain it advances as each
	/// step begins.
	/// </summary>
	int m_NowEffectID = 0;
	List<GUI_EffectElement> m_EffectElements = new List<GUI_EffectElement>();	
	/// <summary>
	/// Multiplier applied to duration and delay when an element is added, not when it runs.
	/// Changing it afterwards leaves elements already queued untouched.
	/// </summary>
	float m_fTimeRate = 1.0f;

	public void SetTimeRate(float TimeRate)
	{
		m_fTimeRate = TimeRate;
	}

	/// <summary>
	/// Destroys only the finish components that SetCommonParam attached, not the target objects. It
	/// then empties the queue and restores the time rate to 1.
	/// </summary>
	public void Clear()
	{
		foreach (GUI_EffectElement pElement in m_EffectElements)
		{
			Object.Destroy(pElement.pEffectFinishScript);
		}
		m_EffectElements.Clear();
		m_fTimeRate = 1.0f;
	}

	/// <summary>
	/// Queues a slide that ends at the element's current local position and starts Offset away on
	/// the side it comes from. Returns false and queues nothing when the named child is not found.
	/// </summary>
	public bool AddMoveIn(int ID, GameObject BaseGUI, string ElementName, ENUM_MoveType emMoveType, float Offset, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Move;
		tempElement.emMoveType = emMoveType;
		tempElement.ToPos = TargetObj.transform.localPosition;
		tempElement.FromPos = tempElement.ToPos;
		// For example UtoD with Offset 100 on an element at y = 20 starts it at y = 120 and slides
		// it down to 20. Any other move type leaves FromPos equal to ToPos, so nothing moves.
		switch (emMoveType)
		{
		case ENUM_MoveType.UtoD: tempElement.FromPos.y += Offset;break;
		case ENUM_MoveType.DtoU: tempElement.FromPos.y -= Offset;break;
		case ENUM_MoveType.LtoR: tempElement.FromPos.x -= Offset;break;
		case ENUM_MoveType.RtoL: tempElement.FromPos.x += Offset;break;
		}

		m_EffectElements.Add(tempElement);
		return true;
	}

	/// <summary>
	/// Mirror of AddMoveIn: it starts at the current local position and ends Offset away in the
	/// direction of travel. For example LtoR with Offset 50 from x = 0 ends at x = 50.
	/// </summary>
	public bool AddMoveOut(int ID, GameObject BaseGUI, string ElementName, ENUM_MoveType emMoveType, float Offset, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Move;
		tempElement.emMoveType = emMoveType;
		tempElement.FromPos = TargetObj.transform.localPosition;
		tempElement.ToPos = tempElement.FromPos;
		switch (emMoveType)
		{
		case ENUM_MoveType.UtoD: tempElement.ToPos.y -= Offset;break;
		case ENUM_MoveType.DtoU: tempElement.ToPos.y += Offset;break;
		case ENUM_MoveType.LtoR: tempElement.ToPos.x += Offset;break;
		case ENUM_MoveType.RtoL: tempElement.ToPos.x -= Offset;break;
		}

		m_EffectElements.Add(tempElement);
		return true;
	}

	/// <summary>
	/// Scale, alpha and color effects take explicit start and end values instead of reading the
	/// object's current state.
	/// </summary>
	public bool AddScale(int ID, GameObject BaseGUI, string ElementName, Vector3 FromScale, Vector3 ToScale, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Scale;
		tempElement.FromScale = FromScale;
		tempElement.ToScale = ToScale;

		m_EffectElements.Add(tempElement);
		return true;
	}

	public bool AddAlpha(int ID, GameObject BaseGUI, string ElementName, float FromAlpha, float ToAlpha, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Alpha;
		tempElement.FromAlpha = FromAlpha;
		tempElement.ToAlpha = ToAlpha;

		m_EffectElements.Add(tempElement);
		return true;
	}

	public bool AddColor(int ID, GameObject BaseGUI, string ElementName, Color FromColor, Color ToColor, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Color;
		tempElement.FromColor = FromColor;
		tempElement.ToColor = ToColor;

		m_EffectElements.Add(tempElement);
		return true;
	}

	/// <summary>
	/// Queues a text step whose ease is always Linear. RunEffect_Text uses only its duration, delay
	/// and completion.
	/// </summary>
	public bool AddText(int ID, GameObject BaseGUI, string ElementName, string ShowText, float EffectTime, float DealySecond = 0f, bool LinkNext = false, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,Ease.Linear,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Text;
		tempElement.ShowText = ShowText;
		tempElement.ToPos = TargetObj.transform.localPosition;

		m_EffectElements.Add(tempElement);
		return true;
	}

	/// <summary>
	/// Queues a shake of the local position whose strength on each axis is ShakeAmount.
	/// </summary>
	public bool AddShake(int ID, GameObject BaseGUI, string ElementName, Vector3 ShakeAmount, float EffectTime, float DealySecond = 0f, bool LinkNext = false, Ease antEaseType = Ease.Linear, string SoundEffect = null, GUIEffectCallBack callBack_EffectID = null)
	{
		GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
		if (TargetObj == null)
		{
			return false;
		}
		GUI_EffectElement tempElement = new GUI_EffectElement();							// 初始化相關資訊
		SetCommonParam(tempElement,ID,TargetObj,EffectTime,DealySecond,LinkNext,antEaseType,SoundEffect,callBack_EffectID);

		tempElement.emEffectType = ENUM_GUIEffectType.Shake;
		tempElement.ShakeAmount = ShakeAmount;
		m_EffectElements.Add(tempElement);
		return true;
	}


	/// <summary>
	/// Fills the fields shared by every effect type and attaches a fresh M_GUIEffectFinish to the
	/// target. Adding several effects to one object therefore leaves several such components on it.
	/// </summary>
	private void SetCommonParam(GUI_EffectElement pElement,int ID, GameObject TargetObj, float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect,GUIEffectCallBack FinishCallBack)
	{
		pElement.ID = ID;
		pElement.TargetObj = TargetObj;
		// The time rate is applied here. With a rate of 0.5, an EffectTime of 2 and a delay of 0.4
		// become 1 and 0.2 seconds.
		pElement.EffectTime = EffectTime * m_fTimeRate;
		pElement.DelayTime = DealySecond * m_fTimeRate;
		pElement.TweenMethod = TweenMethod;
		pElement.SoundEffect = SoundEffect;
		// Cleared before the callback is added so the element holds just this one delegate. A null
		// callback leaves it null.
		pElement.FinishCallBack = null;
		pElement.FinishCallBack += FinishCallBack;
		pElement.bLinkNext			   = LinkNext;
		pElement.pEffectFinishScript = pElement.TargetObj.AddComponent<M_GUIEffectFinish>();		// 加上用來呼叫做完Tweener時的事件腳本
		pElement.pEffectFinishScript.SlideEffect = this;
		pElement.pEffectFinishScript.TargetEffectElement = pElement;
		// The component's timer stays idle until SetTweenParam enables it when the tween starts.
		pElement.pEffectFinishScript.SciptCanRun = false;
		pElement.pEffectFinishScript.RunTimer = 0.0f;

	}

	/// <summary>
	/// Sets the same curve on every element with this ID. The curve replaces the Ease when the
	/// tween is built, so it must be set before the effect runs.
	/// </summary>
	public void SetAnimationCurve ( int EffectID, AnimationCurve pAnimationCurve){
		int EleNum = m_EffectElements.Count;
		for (int i = 0; i < EleNum; i++)
			if (m_EffectElements[i].ID == EffectID)
				m_EffectElements[i].pAnimationCurve = pAnimationCurve;
	}

	/// <summary>
	/// With OneByOne, only the first element in list order starts, with chaining on. The rest
	/// follow through the finish component by ID + 1, so the chain goes only as far as consecutive
	/// IDs from that first element. Without OneByOne, every element starts at once, each with its
	/// own delay.
	/// </summary>
	public void RunSlideEffectAll( bool OneByOne) // 啟動一次全部的滑行特效
	{
		if (m_EffectElements.Count == 0)
			return;
	
		ResetToPlay();	// 先重置準備執行了

		if (OneByOne)
		{
			GUI_EffectElement tempElement = m_EffectElements[0];
			RunEffect(tempElement,true);
		}else
		{
			foreach(GUI_EffectElement pElement in m_EffectElements)
			{
				RunEffect(pElement,false);
			}
		}
	}

	public int GetNowEffectID()
	{
		return m_NowEffectID;
	}

	/// <summary>
	/// Puts elements into their start state before playback. Move and scale jump to their start
	/// values and hide, text and color only hide, and alpha and shake are left as they are.
	/// RunEffect shows each target again when it starts.
	/// </summary>
	public void ResetToPlay()
	{
		int EffectCount = m_EffectElements.Count;
		if (EffectCount == 0)
			return;
		for (int i = 0; i < EffectCount; i++)
		{
			GUI_EffectElement tempElement = m_EffectElements[i];
			switch (tempElement.emEffectType)
			{
			case ENUM_GUIEffectType.Move:	tempElement.TargetObj.transform.localPosition = tempElement.FromPos;tempElement.TargetObj.SetActive(false);break;
			case ENUM_GUIEffectType.Scale:tempElement.TargetObj.transform.localScale = tempElement.FromScale;tempElement.TargetObj.SetActive(false);break;
			case ENUM_GUIEffectType.Text:										tempElement.TargetObj.SetActive(false);break;
			case ENUM_GUIEffectType.Alpha:break;
			case ENUM_GUIEffectType.Color:tempElement.TargetObj.SetActive(false);break;
			case ENUM_GUIEffectType.Shake:break;
			}
			
		}
	}

	/// <summary>
	/// Starts every element carrying this ID, so elements that share an ID play together. An ID
	/// with no elements does nothing, which is where a chain ends.
	/// </summary>
	public void RunSlideEffect( int ID, bool RunNext  )
	{
		int EffectCount = m_EffectElements.Count;
		for (int i = 0; i < EffectCount; i++)
			if (m_EffectElements[i].ID == ID)
				RunEffect(m_EffectElements[i],RunNext);
	}

	private void RunEffect( GUI_EffectElement pElement ,bool RunNext)
	{
		if (pElement == null)
		{
			Debug.LogWarning("傳入的GUI_EffectElement是空的");
			return;
		}
		m_NowEffectID = pElement.ID;
		pElement.TargetObj.SetActive(true );
		switch (pElement.emEffectType )										// 依照移動形式播放
		{
		case ENUM_GUIEffectType.Move:  		RunEffect_Move(pElement,RunNext);break;
		case ENUM_GUIEffectType.Scale:  	RunEffect_Scale(pElement,RunNext);break;
		case ENUM_GUIEffectType.Text:  	    RunEffect_Text(pElement,RunNext);break;
		case ENUM_GUIEffectType.Alpha:  	    RunEffect_Alpha(pElement,RunNext);break;
		case ENUM_GUIEffectType.Color:   	RunEffect_Color(pElement,RunNext);break;
		case ENUM_GUIEffectType.Shake: 	    RunEffect_Shake(pElement,RunNext);break;
		}
		// The sound plays when the effect is started, before any tween delay has elapsed.
		if (pElement.SoundEffect != null && pElement.SoundEffect.Length > 0)
			SoundEffect.PlaySoundEffect ( pElement.SoundEffect );
	}

	private void RunEffect_Move(GUI_EffectElement pElement,bool RunNext)
	{
		pElement.TargetObj.transform.localPosition = pElement.FromPos;
		TweenParams tweenParam = new TweenParams();
		// SetUpdate(true) makes the tween run on unscaled time, so it keeps playing while
		// Time.timeScale is 0. OnComplete sends completion to the element's finish component.
		tweenParam.SetId("TweenPosition").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		Tweener tempTwn = pElement.TargetObj.transform.DOLocalMove(pElement.ToPos,pElement.EffectTime).SetAs(tweenParam);		// 使用Dotween進行移動
		SetTweenParam(pElement,tempTwn,RunNext);
	}

	private void RunEffect_Scale(GUI_EffectElement pElement,bool RunNext)
	{
		pElement.TargetObj.transform.localScale = pElement.FromScale;
		TweenParams tweenParam = new TweenParams();
		tweenParam.SetId("TweenScale").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		Tweener tempTwn = pElement.TargetObj.transform.DOScale(pElement.ToScale,pElement.EffectTime).SetAs(tweenParam);
		SetTweenParam(pElement,tempTwn,RunNext);
	}

	/// <summary>
	/// Expects a tk2dBaseSprite on the target. It keeps the sprite's RGB, snaps alpha to FromAlpha
	/// and tweens only the alpha.
	/// </summary>
	private void RunEffect_Alpha(GUI_EffectElement pElement ,bool RunNext)
	{
		tk2dBaseSprite TempSprite = pElement.TargetObj.transform.GetComponent<tk2dBaseSprite>();
		TempSprite.color = new Color(TempSprite.color.r,TempSprite.color.g,TempSprite.color.b,pElement.FromAlpha);
		TweenParams tweenParam = new TweenParams();
		tweenParam.SetId("TweenAlpha").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		Tweener tempTwn = DOTween.ToAlpha(() => TempSprite.color,x => TempSprite.color = x,pElement.ToAlpha,pElement.EffectTime).SetAs(tweenParam);
		SetTweenParam(pElement,tempTwn,RunNext);
	}

	/// <summary>
	/// Also expects a tk2dBaseSprite. The color jumps to FromColor and all four channels tween to
	/// ToColor.
	/// </summary>
	private void RunEffect_Color(GUI_EffectElement pElement ,bool RunNext)
	{
		tk2dBaseSprite TempSprite = pElement.TargetObj.transform.GetComponent<tk2dBaseSprite>();
		TempSprite.color = pElement.FromColor;
		TweenParams tweenParam = new TweenParams();
		tweenParam.SetId("TweenColor").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		Tweener tempTwn = DOTween.To(() => TempSprite.color, x => TempSprite.color = x, pElement.ToColor, pElement.EffectTime).SetAs(tweenParam);
		SetTweenParam(pElement,tempTwn,RunNext);
	}


	/// <summary>
	/// Shake has no start state to restore, so it shakes from wherever the object currently is.
	/// </summary>
	private void RunEffect_Shake(GUI_EffectElement pElement,bool RunNext)
	{
		TweenParams tweenParam = new TweenParams();
		tweenParam.SetId("TweenScale").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		Tweener tempTwn = pElement.TargetObj.transform.DOShakePosition(pElement.EffectTime,pElement.ShakeAmount).SetAs(tweenParam);
		SetTweenParam(pElement,tempTwn,RunNext);
	}

	/// <summary>
	/// Logs and returns without creating a tween when the target has no TextMesh. No completion
	/// fires then, so a chain stops at this step.
	/// </summary>
	private void RunEffect_Text(GUI_EffectElement pElement,bool RunNext)
	{
		TextMesh pLabel = pElement.TargetObj.transform.GetComponent<TextMesh>();
		if (pLabel == null)
		{
			Debug.LogWarning("RunEffect_Text,無法設定文字,因為無法取得TextMesh Label元件");
			return;
		}
		TweenParams tweenParam = new TweenParams();
		tweenParam.SetId("TweenText").OnComplete(pElement.pEffectFinishScript.OnEffectFinish).SetUpdate(true);
		TextMesh ReadLabel = pElement.TargetObj.transform.GetComponent<TextMesh>();
		// Tweens the label color to its own current value, so nothing visible changes. The tween
		// only supplies duration, delay and the completion callback.
		Tweener tempTwn = DOTween.To(() => pLabel.color, x => pLabel.color = x, pLabel.color, pElement.EffectTime).SetAs(tweenParam);
		SetTweenParam(pElement,tempTwn,RunNext);
	}

	private void SetTweenParam(GUI_EffectElement pElement,  Tweener pTween,bool RunNext)
	{
		if (pElement == null || pTween == null)
			return;
		pTween.SetDelay(pElement.DelayTime);
		pTween.SetEase(pElement.TweenMethod);
		// A custom curve overrides the Ease set on the line above.
		if (pElement.pAnimationCurve != null)
			pTween.SetEase(pElement.pAnimationCurve);
		// Stored on the element so the finish component can tell, on completion, whether to start
		// the next ID.
		pElement.bRunNext = RunNext;
		pElement.TargetObj.SetActive(true);
		pElement.pEffectFinishScript.SciptCanRun = true;
		pElement.pEffectFinishScript.RunTimer = 0.0f;
	}
}
