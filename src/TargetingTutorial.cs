/*
 * Runs the targeting-tactic tutorial. The second step unpauses, disables and highlights the
 * targeting button, casts the tactic at building 8, and marks guide 13 as played. Destroying that
 * building shows guide 212 after 1.3 seconds.
 */
using UnityEngine;

public class TargetingTutorial : TutorialBase 
{
	/// <summary>
	/// One GUID serves as the cast target and as the key for finding the building whose destruction
	/// ends the step.
	/// </summary>
	int m_TacticalTargetGUID = 8;					//因為只教學一個，寫死吧
	
	protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
	{
		Unpause();
		GUIHUDFight.instance.m_TargetingTacticalButton.button.enabled = false;
		GUIHUDFight.instance.m_TargetingTacticalButton.highlightMask.SetActive(true);
		TacticalTargeting tacticalTargeting = Project2App.instance.combatManager.StartCastTargetingTactical() as TacticalTargeting;
		tacticalTargeting.CastTacticalForToturial(m_TacticalTargetGUID, null);
		Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(13);
		Building building = Project2App.instance.mapManager.FindBuilding(m_TacticalTargetGUID);
		//設定目標建築被摧毀後要做的事情
		building.OnBeDestroyCallBack = OnTacticalTargetDestroy;

	}
	
	private void OnTacticalTargetDestroy()
	{	
		DelayTimeShowUserGuide(212, 1.3f, true);
		
	}
}
