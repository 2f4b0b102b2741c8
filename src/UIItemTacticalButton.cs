/*
 * Data holder for a tactical button's casting time, icon, caption, cooldown bar, message and
 * highlight objects, with no methods.
 */
using UnityEngine;

public class UIItemTacticalButton
{
    public float castingTime = 0;
	public tk2dUIItem button;

	public GameObject disableGraphic;

	public tk2dSprite buttonIcon;
	public TextMesh caption;

    public tk2dUIProgressBar colddownProgressBar;

	public GameObject messageObject;
	public TextMesh message;
    public GameObject highlightMask;
}
