/*
 * Registers the game's screens with a MitGUIManager by passing the name of each screen type to
 * AddGUI, one call per type, in the order written.
 */
using UnityEngine;
using GameFramework;


public static class Project2App_UI {
	
	public static void InitUI(MitGUIManager guiManager)
	{
		// typeof(X).Name gives the bare class name without its namespace, so renaming a screen
		// class changes the registered name with it, and a removed class stops the build instead
		// of leaving a stale string.
		guiManager.AddGUI(typeof(GUIBarrack).Name);
		guiManager.AddGUI(typeof(GUIBuilding).Name);
		guiManager.AddGUI(typeof(GUIBuildNew).Name);
		guiManager.AddGUI(typeof(GUICitizenIntensify).Name);
		guiManager.AddGUI(typeof(GUICitizenList_Min).Name);
		guiManager.AddGUI(typeof(GUICitizenListNew_Full).Name);
		guiManager.AddGUI(typeof(GUICitizenListNew_Mini).Name);
		guiManager.AddGUI(typeof(GUIInfoAndUpgrade).Name);
		guiManager.AddGUI(typeof(GUIInfoCitizen).Name);
		guiManager.AddGUI(typeof(GUIItemMall).Name);
		guiManager.AddGUI(typeof(GUIItemMallConfirmBox).Name);
		guiManager.AddGUI(typeof(GUIMessage).Name);
		guiManager.AddGUI(typeof(GUIMessageBox).Name);
		guiManager.AddGUI(typeof(GUIOKCancelBox).Name);
		guiManager.AddGUI(typeof(GUIOption).Name);
		guiManager.AddGUI(typeof(GUIPVE).Name);
		guiManager.AddGUI(typeof(GUIPVP).Name);
		guiManager.AddGUI(typeof(GUISummon).Name);
		guiManager.AddGUI(typeof(GUISummonAni).Name);
		guiManager.AddGUI(typeof(GUISummonResult).Name);
		guiManager.AddGUI(typeof(GUITemple).Name);
		guiManager.AddGUI(typeof(NameInput).Name);
		guiManager.AddGUI(typeof(GUIMissionListMenu).Name);
		guiManager.AddGUI(typeof(GUILoading).Name);
		guiManager.AddGUI(typeof(GUIGuildMenu).Name);
	}
}
