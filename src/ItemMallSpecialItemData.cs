/*
 * Plain data holder pairing a numeric type with a name and description.
 */
using UnityEngine;

public class ItemMallSpecialItemData
{
	public int m_Type;
	public string m_Name;
	public string m_Description;
}
