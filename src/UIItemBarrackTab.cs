/*
 * Holds one barrack tab's switch button, team and number texts, and disabled graphic.
 */
using UnityEngine;

public class UIItemBarrackTab
{
    public GameObject itemObject;

    public tk2dUIItem switchButton;
    public TMPro.TextMeshPro teamText;
    public TMPro.TextMeshPro numberText;

    public GameObject disableGraphic;
}
