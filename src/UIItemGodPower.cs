/*
 * Data holder for a god power button: use count, casting time, bought count, the icon, texts and
 * cooldown bar it shows, plus a shop button with price.
 */
using UnityEngine;

public class UIItemGodPower
{
    public int count = 0;
    public float castingTime = 0;
    public int buyedCount = 0;
	public GameObject itemObject;

    public tk2dUIItem skillButton;
	public tk2dSprite skillIcon;

    public TMPro.TextMeshPro timesText;
    public tk2dUIProgressBar colddownProgressBar;

    public tk2dUIItem itemMallButton;
    public TMPro.TextMeshPro priceText;

    public GameObject messageObject;
    public TextMesh message;

    public GameObject highlightMask;
}
