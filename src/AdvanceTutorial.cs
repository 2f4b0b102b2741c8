/*
 * Runs the advance-tactic tutorial step. The second step button disables the advance button, shows
 * its highlight mask, and casts the advance tactic on a fixed map tile. It then marks guide 36 as
 * played, unpauses, and schedules guide 214. Destroying building 2 triggers guide 216 and unlocks
 * the main camera.
 */
using UnityEngine;

public class AdvanceTutorial : TutorialBase 
{
	
	protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
	{
		GUIHUDFight.instance.m_AdvanceTacticalButton.button.enabled = false;
		GUIHUDFight.instance.m_AdvanceTacticalButton.highlightMask.SetActive(true);
		TacticalAdvance tacticalAdvance = Project2App.instance.combatManager.StartCastAdvanceTactical() as TacticalAdvance;
		tacticalAdvance.CastTactical(Project2App.instance.mapManager.GetTile(1376));
		
		Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(36);
		Unpause();

		DelayTimeShowUserGuide(214, .5f, true);
		Building building = Project2App.instance.mapManager.FindBuilding(2);
		// Assigning with = replaces any callback already on the building. The main camera, locked
		// in TutorialBase.Init, stays locked until this callback runs.
		building.OnBeDestroyCallBack = OnBuildDestroy;
	}

	private void OnBuildDestroy()
	{
		DelayTimeShowUserGuide(216, .5f, true);
		Project2App.instance.mit2DSystem.UnLockMainCamera();
	}

	private void OpenSendRowButton()
	{
		GUIHUDFight.instance.OpenSendRowButton();
	}
}
