/*
 * Per-target component whose OnEffectFinish is hooked to tween completion. It reports the
 * element's ID to its callback and, when chaining is on, starts elements with the next ID.
 */
using UnityEngine;
using DG.Tweening;

public class M_GUIEffectFinish : MonoBehaviour {
	public GUISlideEffect SlideEffect;
	public GUI_EffectElement TargetEffectElement;
	public bool SciptCanRun ;
	public float RunTimer;
	
	// Update is called once per frame
	void Update () {
		if (!SciptCanRun)
			return;
		RunTimer += Time.deltaTime;
	}

	public void OnEffectFinish()
	{
		if (TargetEffectElement.FinishCallBack != null)
			TargetEffectElement.FinishCallBack(TargetEffectElement.ID);
	
		if (TargetEffectElement.bRunNext && TargetEffectElement.bLinkNext)
		{
			// Cleared before starting the next ID, so a later completion of this element does not
			// chain again.
			TargetEffectElement.bRunNext = false;
			SlideEffect.RunSlideEffect(TargetEffectElement.ID+1,true);
		}
	}
}
