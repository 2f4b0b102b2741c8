/*
 * Holds one queued effect: its target, timing, ease, completion callback and chaining flags, plus
 * start and end values for each effect type. Only the values matching emEffectType are read when
 * the effect runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GUI_EffectElement
{
	public GameObject  TargetObj;

	public float EffectTime = 0.0f;
	public float DelayTime = 0.0f;
	public ENUM_GUIEffectType emEffectType;									// 動作種類


	// Dotween動畫
	public int						  ID  = -1;														// 由tween裡頭的id屬性分出不同的滑行元件
	public Ease						TweenMethod = Ease.Linear;				// 動畫過渡方式
	public AnimationCurve	pAnimationCurve = null;
	public string							SoundEffect = string.Empty;
	public GUIEffectCallBack FinishCallBack = null;
	public M_GUIEffectFinish pEffectFinishScript;
	/// <summary>
	/// Fixed when the element is added. It chains only when bRunNext, set on each run, is also
	/// true.
	/// </summary>
	public bool									   bLinkNext = false;
	public bool											   bRunNext = false;			// 是否連接下個動畫特效執行




	// 滑行部份
	public ENUM_MoveType emMoveType;		// 移動動畫的種類
	public Vector3	FromPos = Vector3.zero;
	public Vector3  ToPos = Vector3.zero;

	// Scale部份
	public Vector3 FromScale = Vector3.one;
	public Vector3 ToScale = Vector3.one;

	// 淡出淡入
	public float FromAlpha = 1.0f;
	public float ToAlpha = 1.0f;

	// 換色部份
	public Color FromColor = Color.white;
	public Color ToColor = Color.white;

	// 震動部份
	public Vector3 ShakeAmount = Vector3.one;
	public string ShowText = string.Empty;
}
