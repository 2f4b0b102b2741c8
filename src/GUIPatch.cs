/*
 * Runs the patching screen: a progress bar, a message that cycles through trailing dots and, in
 * stage 1 only, a "done/total" count. StartShowProgressBar chooses the message set and count
 * visibility by stage, resets the count and starts a repeating timer that drives
 * UpdateMessageText. AddPatchingCount advances the count and the bar's fill. Awake stores the
 * latest instance in a static field for global access.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GUIPatch : MonoBehaviour {

	protected static GUIPatch _instance;
	public static GUIPatch instance
	{
		get { return _instance; }
	}
	
	void Awake()
	{
		_instance = this;
	
	}

	public tk2dUIProgressBar m_PatchingProgressBar;
	public int m_PatchingTotal;
	public int m_PatchingCount;
	public TextMeshPro m_MessageText;
	public TextMeshPro m_ProgressText;
	
	// Use this for initialization
	void Start () {
		m_PatchingProgressBar.gameObject.SetActive( false );
	}
	
	List<string> m_Messages = new List<string>();
	int m_MessageIndex;
	int m_Stage;
	/// <summary>
	/// patchingTotal becomes the divisor in AddPatchingCount. For a stage other than 0 or 1, the
	/// previous messages and count are kept.
	/// </summary>
	public void StartShowProgressBar( int patchingTotal, int stage )
	{
		m_PatchingTotal = patchingTotal;
		m_PatchingProgressBar.gameObject.SetActive( true );
		m_Stage = stage;
		if ( stage == 0 )
		{
			m_Messages.Clear();
			m_Messages.Add(GameDataDB.StrID(3));
			m_Messages.Add(GameDataDB.StrID(3)+".");
			m_Messages.Add(GameDataDB.StrID(3)+"..");
			m_Messages.Add(GameDataDB.StrID(3)+"...");
			m_ProgressText.gameObject.SetActive( false );	
			m_PatchingCount = 0;
		}
		else if ( stage == 1 )
		{
			m_Messages.Clear();
			m_Messages.Add(GameDataDB.StrID(4));
			m_Messages.Add(GameDataDB.StrID(4)+".");
			m_Messages.Add(GameDataDB.StrID(4)+"..");
			m_Messages.Add(GameDataDB.StrID(4)+"...");
			m_ProgressText.gameObject.SetActive( true );	
			m_PatchingCount = 0;
		}
		// The first tick fires almost at once, then every 0.1 s, so a four-entry list shows one
		// full dot cycle about every 0.4 s.
		InvokeRepeating( "UpdateMessageText", 0.0001f, 0.1f );
	}
	
	void UpdateMessageText()
	{
		// m_MessageIndex is not reset when a stage starts, so the cycle continues from its last
		// position and wraps to 0 after the last entry.
		m_MessageText.text = m_Messages[ m_MessageIndex ];
		m_MessageIndex += 1;
		if ( m_MessageIndex >= m_Messages.Count )
		{
			m_MessageIndex = 0;
		}
		if ( m_Stage == 1 )
		{
			m_ProgressText.text = m_PatchingCount.ToString() + "/" + m_PatchingTotal.ToString();
		}
	}

	public void AddPatchingCount()
	{
		m_PatchingCount++;
		// Example: with a total of 40, the tenth call sets the bar to 10/40 = 0.25.
		m_PatchingProgressBar.Value = (float)m_PatchingCount / (float)m_PatchingTotal;
	}
}
