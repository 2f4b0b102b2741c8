/*
 * Sets the TextMesh on this object to string-table entry m_MsgID once, at Start.
 */
using UnityEngine;

public class TutorialMsg : MonoBehaviour
{
	public int m_MsgID;

	void Start() 
	{
		transform.GetComponent<TextMesh>().text = GameDataDB.StrID(m_MsgID);
	}
}
