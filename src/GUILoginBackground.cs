/*
 * Swaps in a login background texture whose date window contains the current time.
 */
using UnityEngine;
using System;
/// <summary>
/// GUI 登入背景
/// </summary>
public class GUILoginBackground : MonoBehaviour
{
	public tk2dSpriteFromTexture backgroundSprite;

	public Texture defaultTexture;		
	public Texture[] backgroundTexture;

	public string[] beginDate;
	public string[] endDate;

	void Start() 
	{
		for( int i = 0; i < backgroundTexture.Length; i++ )
		{
			// Dates are read by position: the year from the first four characters, the month at
			// index 5 and the day at index 8. beginDate and endDate must be at least as long as
			// backgroundTexture. Bounds are exclusive, and every matching entry calls Create in
			// array order.
			DateTime begin = new DateTime( Convert.ToInt32( beginDate[i].Substring(0, 4) ),
							               Convert.ToInt32( beginDate[i].Substring(5, 2) ),
							               Convert.ToInt32( beginDate[i].Substring(8, 2) ) );
			DateTime end = new DateTime( Convert.ToInt32( endDate[i].Substring(0, 4) ),
							             Convert.ToInt32( endDate[i].Substring(5, 2) ),
							             Convert.ToInt32( endDate[i].Substring(8, 2) ) );

			if( DateTime.Now > begin && DateTime.Now < end )
			{
				backgroundSprite.Create( tk2dSpriteCollectionSize.PixelsPerMeter( 1f ), backgroundTexture[i], tk2dBaseSprite.Anchor.MiddleCenter );
			}
		}
	}
}
