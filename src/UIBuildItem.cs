/*
 * Groups one build entry's S_Unit_Tmp data with its button, name, price, time, icons and disable
 * mask.
 */
using UnityEngine;

public class UIBuildItem {
    public S_Unit_Tmp data;
    public GameObject itemButton;
    public tk2dTextMesh name;
    public tk2dTextMesh price;
    public tk2dTextMesh time;
    public tk2dSprite itemIcon;    
    public tk2dSprite currencyIcon;
    public GameObject disableMask;
}
