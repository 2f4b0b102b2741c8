/*
 * Shows a mercenary's HP, attack and defense as a popup, each with a quality sprite. ShowTip
 * activates the popup, moves it, fills in the values and tweens its scale from half to full size
 * over 0.1 s. SetHide deactivates it and stops its tweens.
 */
using UnityEngine;
using DG.Tweening;

public class MercenaryTipSprite : MonoBehaviour {

	public TextMesh m_HP;
	public tk2dSprite m_HP_Quality;
	
	// attack
	public TextMesh m_Attack;
	public tk2dSprite m_Attack_Quality;
	
	// defense
	public TextMesh m_Defense;
	public tk2dSprite m_Defense_Quality;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	private void UpdatePosition(Vector3 pos)
	{
		// Keeps the tip's own z, so only x and y follow the given position.
		pos.z = gameObject.transform.position.z;
		gameObject.transform.position = pos;
	}
	
	private void SetData(S_MercenaryIn mercenary)
	{
		S_Citizen_Tmp citizen = GameDataDB.CitizenDB.GetData(mercenary.tmpID);
		// With no citizen template the method returns early, leaving the texts from the previous
		// tip on screen.
		if(citizen == null)
		{
			MinoLinUtility.DebugErrorLogForUnityEditor("SetData - can't find citizen template");
			return;
		}
		
		m_HP.text = string.Format("{0:N0}", mercenary.maxHP);
		m_HP_Quality.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenary.quility_MaxHP));
		m_Attack.text = string.Format(GameDataDB.StrID(1208), MinoLinUtility.GetAttackDPS(citizen, mercenary.attack));
		m_Attack_Quality.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenary.quility_Attack));
		m_Defense.text = string.Format("{0:N0}", mercenary.defense);
		m_Defense_Quality.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenary.quility_Defense));
	}
	
	public void ShowTip(S_MercenaryIn mercenary,Vector3 pos)
	{
		gameObject.SetActive(true);
		UpdatePosition(pos);
		SetData(mercenary);
		
		gameObject.transform.localScale = new Vector3(0.5f,0.5f,1);
		gameObject.transform.DOScale(new Vector3(1,1,1),0.1f);
	}
	
	public bool GetShow()
	{
		return gameObject.activeInHierarchy;
	}
	

	public void SetHide()
	{
		gameObject.SetActive(false);
		// Killing without completing leaves a scale tween wherever it stopped; the next ShowTip
		// resets the scale to 0.5 anyway.
		gameObject.transform.DOKill(false);
	}
	
}
