/*
 * Subclass of the guild channel list slot whose Start method has an empty body.
 */
using UnityEngine;

public class cUI_ZoneChannelListSlot : cUI_GuildChannelListSlot
{
	void Start ()
    {
	
	}
}
