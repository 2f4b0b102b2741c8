/*
 * Shows the trophy sprite matching a PVP exp value.
 */
using UnityEngine;

public class cUI_PvpExpIcon : MonoBehaviour {

	public tk2dSprite m_iconSprite;
	
	public void SetSpriteByExp(int pvpExp)
	{
		int trophyIndex = Dalvitix2DUtility.GetTrophyIndex(pvpExp);
		// D2 zero-pads, so index 5 gives "Trophy05".
		string trophyName = string.Format("Trophy{0:D2}", trophyIndex);
		m_iconSprite.SetSprite(trophyName);
	}
}
