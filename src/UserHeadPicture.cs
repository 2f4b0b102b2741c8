/*
 * Shows a Facebook profile picture for an ID, using a default sprite while the picture is missing
 * and polling once per second until it arrives.
 */
using UnityEngine;

public class UserHeadPicture : MonoBehaviour {

	public tk2dSprite m_DefaultPicture;
	public tk2dSpriteFromTexture m_UserPicture;
	private string m_FacebookID = string.Empty;
	private int m_Counter = 0;
	// Use this for initialization
	protected virtual void Awake()
	{
	}
	
	public void SetFacebookID(string facebookID)
	{
		m_FacebookID = facebookID;
		// An empty ID shows the default sprite even when not logged in.
		if (m_FacebookID == string.Empty)
		{
			m_DefaultPicture.gameObject.SetActive(true);	
			m_UserPicture.gameObject.SetActive(false);
			return;
		}
		else
		{
			if (Project2App.instance.FacebookSys.IsLoggedIn() == false)
				return;
			
			CheckIfCanSetPicture();
		}
	}

	void CheckIfCanSetPicture()
	{
		if (Project2App.instance.FacebookSys.GetUsetPictureByID (m_FacebookID) != null)
		{
			m_UserPicture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), 
			                              Project2App.instance.FacebookSys.GetUsetPictureByID (m_FacebookID), 
			                              tk2dBaseSprite.Anchor.MiddleCenter);
			
			m_DefaultPicture.gameObject.SetActive(false);	
			m_UserPicture.gameObject.SetActive(true);
			// Once the picture is found, the repeating check is cancelled and the counter reset,
			// so a later ID starts with an immediate request.
			if(IsInvoking ("CheckIfCanSetPicture"))
			{
				CancelInvoke("CheckIfCanSetPicture");
			}
			m_Counter = 0;
		}
		else 
		{
			// m_Counter throttles requests. After a request it is set to 5, the next five ticks
			// count it down to 0, and the sixth tick requests again, so the picture is
			// re-requested about every six seconds until found.
			if (m_Counter <= 0)
			{
				Project2App.instance.FacebookSys.FBUserPicture(m_FacebookID);
				m_DefaultPicture.gameObject.SetActive(true);	
				m_UserPicture.gameObject.SetActive(false);
				if(!IsInvoking ("CheckIfCanSetPicture"))
				{
					InvokeRepeating("CheckIfCanSetPicture",1.0f, 1.0f);
				}

				m_Counter = 5;
			}		
			else
			{
				m_Counter--;
			}
		}
	}

	void SetPicture()
	{
		m_UserPicture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), 
		                              Project2App.instance.FacebookSys.GetUsetPictureByID (m_FacebookID), 
		                              tk2dBaseSprite.Anchor.MiddleCenter);
		
		m_DefaultPicture.gameObject.SetActive(false);	
		m_UserPicture.gameObject.SetActive(true);
	}
}
