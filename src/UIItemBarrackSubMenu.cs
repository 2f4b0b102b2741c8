/*
 * Holds one barrack sub-menu's object, its citizen entries, send-row button and leftTroops count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemBarrackSubMenu
{
    public GameObject itemObject;

    public List<UIItemBarrackCitizen> citizenItems;

    public tk2dUIItem sendRowButton;
    public int leftTroops = 0;
}
