/*
 * Shows the prize overlay for a finished spin. Activating the object starts its animator and loop
 * effects, and setPrize clones the winning cell into the centre and sets the caption. popUpPrize
 * stops the loop, shows the big or normal prize object with its sound, and 0.1 s later reveals the
 * caption and raises OnEffectFinish. Only after that does onClick hide the overlay and raise
 * OnEffectClose, and OnDisable resets the prize objects and destroys the clone so each activation
 * starts clean.
 */
using UnityEngine;

public class GUISlotRewardEffectController : MonoBehaviour {

	public GameObject centerPos;
	public GameObject normalPrize;
	public GameObject bigPrize;
	public GameObject popPrize;
	public GameObject[] loopEff;
	public BoxCollider maskCollider;
	public TextMesh prizeText;
	Animator anim;
	bool isBigPrize;
	bool isEffectFinish;

	public System.Action OnEffectFinish;
	public System.Action OnEffectClose;

	void Start () {
        maskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
		if (anim == null) {
			anim = GetComponent<Animator>();
		}
	}
	
	void Update () {
	
	}

	public void setPrize(GUISlotItem prize) {
		isBigPrize = prize.isBigPrize ();
		// The clone copies the cell as it is, including an active shine, so the shine is switched
		// off on the copy.
		GameObject dataObj = Instantiate(prize.gameObject) as GameObject;
		dataObj.transform.parent = centerPos.transform;
		dataObj.transform.localScale = Vector3.one;
		dataObj.transform.localPosition = Vector3.zero;
		dataObj.GetComponent<GUISlotItem> ().shine.SetActive (false);
		string itemName = prize.getItemName ();
		// Big prizes get a yellow caption from string 2613 with the item name on a new line. Other
		// prizes use white text and string 2612.
		if (isBigPrize) {
			prizeText.color = new Color (1, 1, 0);
			prizeText.text = string.Format (GameDataDB.StrID (2613), '\n' + itemName);
		} else {
			prizeText.color = new Color (1, 1, 1);
			prizeText.text = string.Format (GameDataDB.StrID (2612), itemName);
		}
		prizeText.GetComponent<DalvitixOutlineText> ().UpdateFont ();
	}

	public void OnEnable()
	{
		if (anim == null) {
			anim = GetComponent<Animator>();
		}
		anim.enabled = true;
		isEffectFinish = false;
		// Loop effects are re-enabled on each activation because popUpPrize turns them off.
		for(int i = 0; i < loopEff.Length; i++) {
			loopEff [i].SetActive (true);
		}
	}

	public void OnDisable()
	{
		bigPrize.SetActive (false);
		normalPrize.SetActive (false);
		prizeText.gameObject.SetActive (false);
		popPrize.SetActive (false);
		// Removes the cloned cell from setPrize; Destroy takes effect at the end of the frame.
		foreach (Transform child in centerPos.transform)
		{
			Destroy(child.gameObject);
		}
	}

	public void popUpPrize(){
		popPrize.SetActive (true);
		if (anim == null) {
			anim = GetComponent<Animator>();
		}
		// The animator is stopped so that the prize objects shown next stay as they are.
		anim.enabled = false;
		for(int i = 0; i < loopEff.Length; i++) {
			loopEff [i].SetActive (false);
		}
		prizeAppear ();
		Invoke ("effectFinish", 0.1f);
	}

	void prizeAppear() {
		if (isBigPrize) {
			bigPrize.SetActive (true);
			Project2App.PlaySoundEffectOneShotByGUID (20117);
		} else {
			normalPrize.SetActive (true);
			Project2App.PlaySoundEffectOneShotByGUID (20201);
		}
	}

	void effectFinish() {
		prizeText.gameObject.SetActive (true);
		isEffectFinish = true;
		if (OnEffectFinish != null)
		{
			OnEffectFinish();
		}
	}

	public void onClick() {
		// Clicks are ignored until effectFinish has run.
		if (isEffectFinish) {
			gameObject.SetActive (false);
			if (OnEffectClose != null)
			{
				OnEffectClose();
			}
		}
	}
}
