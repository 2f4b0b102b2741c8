/*
 * Plain holder for one barrack citizen entry's UI references and state, such as its id, level
 * texts, cooldown bar and death time, with no behaviour.
 */
using UnityEngine;

public class UIItemBarrackCitizen
{
    public GameObject itemObject;
    public int guid = 0;

    public tk2dUIItem citizenButton;
    public tk2dSprite buttonBackground;
    public tk2dSprite disableMask;
    public tk2dSprite portrait;
    public TMPro.TextMeshPro guidText;
    public tk2dSprite starIcon;
    public TMPro.TextMeshPro levelText;

    public TextMesh guildLevelText;

    public tk2dUIProgressBar colddownProgressBar;

    public float deadTime = 0.0f;
}
