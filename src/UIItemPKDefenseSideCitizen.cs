/*
 * Holds one citizen row's object, button, background, portrait, star icon and guid and level
 * texts, plus its guid.
 */
using UnityEngine;
using TMPro;

public class UIItemPKDefenseSideCitizen
{
    public GameObject itemObject;
    public int guid; // 列表裡不一定按照 guid 排列，所以還是需要存到這
    public tk2dUIItem citizenButton;
    public tk2dSprite buttonBackground;
    public tk2dSprite portrait;
    public TextMeshPro guidText;
    public tk2dSprite starIcon;
    public TextMeshPro levelText;
}
