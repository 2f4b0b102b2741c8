/*
 * Walks the player through dispatching citizens. Step buttons one to three each dispatch the
 * citizen in barrack slot 0, 1 or 2 through the fight HUD. The third step also unpauses and
 * schedules guide 210 after 2.5 seconds.
 */
using UnityEngine;

public class DispatchCitizenTutorial : TutorialBase
{
	private GameObject m_BarrackRowObj;
	
	void Start()
	{
		m_BarrackRowObj = GameObject.Find("tk2dCamera_HUD/HUD/Anchor (LowerLeft)/BarrackMenu/BarrackRow0");
	}
	
	protected override void OnButtonStep1Click(tk2dUIItem clickedUIItem)
	{
		DispatchCitizen(0);
	}
	
	protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
	{
		DispatchCitizen(1);
	}
	
	protected override void OnButtonStep3Click(tk2dUIItem clickedUIItem)
	{
		Unpause();
		DispatchCitizen(2);
		DelayTimeShowUserGuide(210, 2.5f, true);
	}
	
	/// <summary>
	/// Looks up a child path such as "Slot2/CitizenButton" for order 2 under the row found in
	/// Start, so Start must have run first.
	/// </summary>
	private void DispatchCitizen(int order)
	{
		string slotName = string.Format("Slot{0}/CitizenButton", order);
		
		tk2dUIItem CitzenButton = m_BarrackRowObj.transform.Find(slotName).GetComponent<tk2dUIItem>();
		GUIHUDFight.instance.DoDispatchCitizenTutorial(CitzenButton);
	}
}
