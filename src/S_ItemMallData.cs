/*
 * Holds two lists of S_ItemMall_Tmp entries, both starting empty.
 */
using System.Collections.Generic;

public class S_ItemMallData
{
	public List<S_ItemMall_Tmp>	m_CollectData = new List<S_ItemMall_Tmp>();
    public List<S_ItemMall_Tmp> m_TempShowData = new List<S_ItemMall_Tmp>();
}
