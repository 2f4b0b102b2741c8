/*
 * Storage-grid cell that shows a building template, how many are held and its level. Awake records
 * the frame size as the icon's fit box, SetData fits the icon into it and writes the texts, and
 * SetEmpty only clears the identifiers.
 */
using UnityEngine;

using tlbb;

public class cUI_BuildingStorageSlot : MonoBehaviour {
    public tk2dUIItem	    m_SlotButton;
    public tk2dSprite       m_Frame;
    public tk2dSprite		m_IconSprite;
    public TextMesh         m_AmountText;
	public TMPro.TextMeshPro m_LvText;

    public S_Unit_Tmp m_UnitTemplete;
    public int          m_GUID;

    private Vector2		m_BaseSize;
    private Vector3     m_OriLocalPos;
    // Use this for initialization
    protected virtual void Awake() {
        // m_Frame and m_IconSprite must be assigned before Awake, since it reads both.
        m_BaseSize = m_Frame.renderer.bounds.size;
        m_OriLocalPos = m_IconSprite.transform.localPosition;
    }

    public void SetData( BuildingShowData showData ) {
        if ( showData == null )
        {
            return;
        }

        C_RoleDataEx roleDataResult	= Project2App.instance.roleSystem.GetRoleData();
        if ( roleDataResult == null )
        {
            return;
        }

        this.m_GUID = showData.Tmp.GUID;
        this.m_UnitTemplete = showData.Tmp;

        // Same rule as the build list: the longer side is scaled down to the frame and never up.
        if ( this.m_UnitTemplete.UnitResID != null )
        {
			this.m_IconSprite.scale   = new Vector3( 1f, 1f, 1f );
            SpriteHelper.SetBuildingSprite( this.m_IconSprite, this.m_UnitTemplete );
            Vector3 tmpsize		      = this.m_IconSprite.GetUntrimmedBounds().size;
            float tmpscale;
            if ( tmpsize.x >= tmpsize.y )
            {
                if ( tmpsize.x > this.m_BaseSize.x )
                {
                    tmpscale = this.m_BaseSize.x / tmpsize.x;
                    this.m_IconSprite.scale = new Vector3( tmpscale, tmpscale, 1.0f );
                }
            }
            else if ( tmpsize.y > this.m_BaseSize.y )
            {
                tmpscale = this.m_BaseSize.y / tmpsize.y;
                this.m_IconSprite.scale = new Vector3( tmpscale, tmpscale, 1.0f );
            }
        }

        this.m_AmountText.text = showData.Amount.ToString();
		// The string-table text is wrapped in a TextMeshPro subscript tag ahead of the level
		// number.
		this.m_LvText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID( 164 ), this.m_UnitTemplete.Level );
    }

    public void SetEmpty()
    {
        this.m_GUID = -1;
        this.m_UnitTemplete = null;
    }
}
