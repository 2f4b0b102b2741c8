/*
 * A full-screen wait overlay with a spinning circle. Show can put off the real opening by
 * m_InvokeTime seconds through Unity's Invoke, and OpenEX then shows the black mask and starts an
 * endless spin. Open adds the object to the map manager's input-lock list and Close takes it off,
 * hides the mask and spinner, and resets the delay. CloseEX stops the spin and cancels a pending
 * delayed OpenEX, so closing before the delay ends keeps the overlay from appearing. The class
 * also records item-mall points before a purchase and reports the difference afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute( "Prefabs/HUD/Menu/GUIWaitServerResponse" )]
public class GUIWaitServerResponse : Singleton<GUIWaitServerResponse>
{    
	public tk2dSprite  circleSprite;
    public tk2dSlicedSprite    blackMask; 
    public BoxCollider         inputMask;

    public float               m_InvokeTime = 0;

    int m_ItemMallPointBefore;
    protected virtual void Awake()
    {   
    }
	
    // Use this for initialization
    void Start ()
    {
        InitPos();
        // Sizes the input collider and the mask to the full UI screen so both cover the whole
        // view.
        inputMask.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        blackMask.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }
	
	// Update is called once per frame
	void Update ()
    {    
	}

    public void Show(float invokeTime)
    {
        // Close resets this to 0, so a later parameterless Show opens at once unless a delay is
        // set again.
        m_InvokeTime = invokeTime;
        
        Show(); 
    }
    public void Show()
    {
        gameObject.SetActive( true );
        if (m_InvokeTime <= 0.0f)
        {
            OpenEX();
        }
        else
        {
            Invoke("OpenEX", m_InvokeTime);
        }
    }

    public override void OpenEX()
    {
        base.OpenEX();
        
        blackMask.gameObject.SetActive(true);
        circleSprite.gameObject.SetActive(true);

        // Resets the angle so each spin starts from zero.
        circleSprite.transform.localEulerAngles = new Vector3(0,0,0);
        var rotateVector = new Vector3(0,0,-360);
        // Turns -360 degrees every 2 seconds; -1 loops forever, and Incremental makes each loop
        // continue from where the last ended. CloseEX kills the tween.
        circleSprite.transform.DOLocalRotate(rotateVector, 2, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);	
    }
    public override void Open()
    {
        if ( Project2App.instance.mapManager != null )
        {
            Project2App.instance.mapManager.AddLockInputMenuList( gameObject );
        }
        gameObject.SetActive(true); 
        base.Open();    
    }

    public override void Close()
    {
        base.Close();

        if ( Project2App.instance.mapManager != null )
        {
            Project2App.instance.mapManager.RemoveLockInputMenuList( gameObject );
        }

        blackMask.gameObject.SetActive(false);
        circleSprite.gameObject.SetActive(false);

        m_InvokeTime = 0;
    }

    public override void CloseEX()
    {
        // The tween is killed only while the object is active, but the pending delayed OpenEX is
        // cancelled in every case.
        if (gameObject.activeInHierarchy)
        {
            base.CloseEX();
            circleSprite.transform.DOKill(false);	
        }
        CancelInvoke("OpenEX");
    }

    public void SetItemMallPointTransfer()
    {
        m_ItemMallPointBefore = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
    }

    public void LogItemMallPointTransfer( int itemMallGUID )
    {
        // Points before minus points now, so a spend gives a positive value. For example, 500
        // before and 380 now logs a purchase priced 120. Zero logs nothing, and any other value
        // outside 1 to 9999999 is sent as an ItemPurchaseError event. SetItemMallPointTransfer
        // must run first.
        int val = m_ItemMallPointBefore - Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
        if (val > 0 && val < 10000000)
        {
            // For item-mall IDs 200 and 2100, the purchase is logged only once user guide 4 has
            // been played.
            if(itemMallGUID == 200 || itemMallGUID == 2100)
            {
                if( Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4) == false)
                    return;
            }

            Project2App.instance.m_TalkingDataManager.OnItemPurchase(itemMallGUID.ToString(),1,val);
        }
        else if(val != 0)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ItemID", itemMallGUID.ToString());
            properties.Add("PriceInVirtualCurrency", val) ;
            Project2App.instance.m_TalkingDataManager.OnEvent("ItemPurchaseError", properties) ;
        }


    }

}
