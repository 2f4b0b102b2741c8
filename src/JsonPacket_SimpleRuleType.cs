/*
 * Defines packet shapes whose PKID the sender sets: a generic two-integer packet and two
 * message-box notices.
 */
using UnityEngine;

public class JSONPG_SimplePacketData
{
	public int PKID;
	public int iParam1;
	public int iParam2;
}

public class JSONPG_StoC_SimpleMsgBox
{
	public int PKID;
	public int iMsgID;
	public int iCaption;
}

public class JSONPG_StoC_SimpleErrorMsgBox
{
	public int PKID;
	public int iMsgID;
	public int iErrorID;
}
