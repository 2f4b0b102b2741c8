/*
 * Drives one cell of the slot reward board. init takes the cell's index from its GameObject name
 * and looks up the slot bonus box template for that index, then its gift box template. From the
 * first gift it sets the icon, star, fragment marker, count label, background frame and icon
 * scale. setState marks a cell as claimed or open. Update watches the static shineIndex, which
 * every cell shares, and switches this cell's shine only when that value has changed since the
 * last frame.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TMPro;

public class GUISlotItem : MonoBehaviour {
	public GameObject shine;
	public tk2dSprite icon;
	public tk2dSprite star;
	public tk2dSprite fragment;
	public GameObject check;
	public TextMeshPro nums;
	/// <summary>
	/// Fetched in init from this same GameObject; setState uses it, so init must run before
	/// setState.
	/// </summary>
	tk2dSlicedSprite backGround;
	bool inited = false;
	S_SlotBonusBox_Tmp slotBonusTmp;
	int state;
	int index;
	string itemName;

	/// <summary>
	/// Written by GUISlotReward to move the spin highlight; a value of -1 matches no cell, so every
	/// shine goes off.
	/// </summary>
	public static int shineIndex = 0;
	/// <summary>
	/// Starts at -1 while shineIndex starts at 0, so the first Update after a successful init
	/// always applies the shine state.
	/// </summary>
	int previousShine = -1;

	void Start() {
	}

	void Update() {
		if (inited) {
			if (previousShine != shineIndex) {
				previousShine = shineIndex;
				shine.SetActive(index == shineIndex);
			}
		}
	}
		
	public GUISlotItem init(S_SlotBonusData data) {
		if (data == null) {
			Debug.LogError ("slot bonus data is null");
			return null;
		}
		// The name must parse as an integer, or int.Parse throws. The resulting index selects
		// entries in slotBoxTmpID and state.
		index = int.Parse (name);
		if (backGround == null) {
			backGround = gameObject.GetComponent<tk2dSlicedSprite> ();
		}
		slotBonusTmp = GameDataDB.SlotBonusBoxDB.GetData(data.slotBoxTmpID[index]);
		if (slotBonusTmp == null) {
			Debug.LogError ("slot bonus tmp is null at " + index);
			return null;
		} else {
			S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData (slotBonusTmp.GiftBoxID);
			if (giftBoxTmp == null) {
				Debug.LogError ("gift tmp is null at " + slotBonusTmp.GiftBoxID);
				return null;
			} else {
				state = data.state [index];
				S_GiftData giftData = giftBoxTmp.Gifts [0];
				itemName = Dalvitix2DUtility.GetRewardName (giftData.Type, giftData.ID);
				int starCount = SpriteHelper.SetGiftIconSprite (icon, star, giftData.Type, giftData.ID, giftBoxTmp.CitizenGUID);
				// Gift IDs from 14000 to 14999 count as fragments. A fragment always gets the
				// "new" frame and has its star hidden below. For example, ID 14020 gives
				// "Frame1_new", while a non-fragment with starCount 3 gives "Frame1_Star3".
				bool isFragment = (giftData.ID >= 14000 && giftData.ID <= 14999);
				fragment.gameObject.SetActive (isFragment);
				string starBackName = "Frame1_";
				if (starCount > 0 && !isFragment) {
					starBackName = starBackName + "Star" + starCount.ToString ();
				} else {
					starBackName = starBackName + "new";
				}
				setState(state,starBackName);
				nums.text = string.Format ("x{0}", giftData.Count);
				// The count label shows only for more than one, so a single reward shows no "x1".
				nums.gameObject.SetActive (giftData.Count > 1);

				Vector3 iconSize = icon.transform.localScale;
				// Only x and y are overwritten, so z keeps the prefab's value. A citizen gift
				// without a CitizenGUID keeps its current scale.
				switch (giftData.Type) {
				case ENUM_GiftType.ENUM_GiftType_GachaTicket :
					iconSize.x = 1.2f;
					iconSize.y = 1.2f;
					if (giftBoxTmp.CitizenGUID > 0) {
						iconSize.x = 0.95f;
						iconSize.y = 0.95f;
					}
					break;
				case ENUM_GiftType.ENUM_GiftType_Item :
					iconSize.x = 1.1f;
					iconSize.y = 1.1f;
					if (giftBoxTmp.CitizenGUID > 0) {
						iconSize.x = 0.95f;
						iconSize.y = 0.95f;
					}
					break;
				case ENUM_GiftType.ENUM_GiftType_Citizen :
					if (giftBoxTmp.CitizenGUID > 0) {
						iconSize.x = 0.95f;
						iconSize.y = 0.95f;
					}
					break;
				default :
					iconSize.x = 1.1f;
					iconSize.y = 1.1f;
					break;
				}
				icon.transform.localScale = iconSize;

				// Every early return leaves inited unchanged, so a cell whose lookups fail never
				// reacts to shineIndex.
				inited = true;
				if (fragment.gameObject.activeSelf) {
					star.gameObject.SetActive (false);
				}
			}
		}
		return this;
	}

	/// <summary>
	/// Any setVal above 0 means claimed: icon, star and fragment fade to alpha 0.117, the check
	/// shows, and the background becomes "AttributeBG". Otherwise full opacity is restored, and the
	/// background changes only when starString is non-empty, so setState(0) keeps the current
	/// frame.
	/// </summary>
	public void setState(int setVal, string starString = "") {
		Color setColor;
		if (setVal > 0) {
			setColor = new Color (1f, 1f, 1f, 0.117f);
			check.SetActive (true);
			backGround.SetSprite (backGround.Collection, "AttributeBG");
		} else {
			setColor = new Color (1f, 1f, 1f);
			check.SetActive (false);
			if (starString.Length > 0) {
				backGround.SetSprite (backGround.Collection, starString);
			}
		}
		icon.color = setColor;
		star.color = setColor;
		fragment.color = setColor;
	}
	
	/// <summary>
	/// Groups 3 and below count as big prizes; the effect controller uses this to choose the prize
	/// visuals and caption.
	/// </summary>
	public bool isBigPrize() {
		if (slotBonusTmp == null) {
			Debug.LogError ("slot gift tmp is null at " + index);
			return false;
		} else {
			if (slotBonusTmp.Group <= 3) {
				return true;
			} else {
				return false;
			}
		}
	}

	public string getItemName() {
		return itemName;
	}
}
