/*
 * Runs the slot reward panel as a singleton: it builds the 14 board cells, shows the spin cost and
 * the free-spin and refresh countdowns, and animates the spin. A spin click either sends the
 * request at once, when free spins remain, or after a paid confirmation. sendSpinRequest starts
 * the highlight stepping in Update, and the server result arrives separately through
 * SetRewardItemGot, which sets the target cell and the step where slowing begins. Update speeds
 * the highlight up, then slows it, and stops on the reward once totalSpinTime has passed. popPrize
 * then hands off to the effect controller, whose finish callback marks the cell claimed.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;

[Prefab("Prefabs/HUD/Menu/GUISlotReward")]
public class GUISlotReward : Singleton<GUISlotReward> 
{
	/// <summary>
	/// Seconds between highlight steps: acceleration subtracts speedUpInterval down to minInterval,
	/// and damping adds speedDnInterval up to maxInterval.
	/// </summary>
	const float maxInterval = 1.0f;
	const float minInterval = 0.05f;
	const float speedUpInterval = 0.1f;
	const float speedDnInterval = 0.2f;
	const float totalSpinTime = 5.0f;
	const float speedUpTime = 3.0f;
	/// <summary>
	/// A spin still running after this many seconds shows an error box that closes the panel.
	/// </summary>
	const float SpinTimeOut = 120.0f;

	public tk2dUIItem closeButton;
	public tk2dUIItem spinButton;
	public TextMeshPro spinCost;
	public TextMesh freeSpinCount;
	public TextMesh freeSpinCountDown;
	public tk2dUIItem refreshButton;
	public TextMeshPro refreshCost;
	public TextMesh refreshCountDown;
	public BoxCollider inputMaskCollider;
	public GUISlotItem itemRef;
	public GUISlotRewardEffectController effectController;
	public float xDis;
	public float yDis;
	S_SlotBonusData slotBonusData;
	List<GUISlotItem> itemList = new List<GUISlotItem>();
	/// <summary>
	/// Indices of unclaimed cells (state 0) in board order; this is the ring the highlight walks,
	/// and spinIndex is a position in it, not a cell index.
	/// </summary>
	List<int> availableItem = new List<int>();
	float spinTimer;
	float spinTotal;
	float spinInterval;
	int spinIndex;
	bool spinning;
	/// <summary>
	/// The position in availableItem where damping begins, set six steps before the reward's
	/// position.
	/// </summary>
	int dampingIdx;
	bool accelerating = true;
	/// <summary>
	/// False from sendSpinRequest until SetRewardItemGot, so Update can neither start damping nor
	/// finish without a result.
	/// </summary>
	bool rewardGot = true;
	int rewardIndex;
    public System.Action<int, System.TimeSpan> OnSlotAvailableTimeUpdate;

	List<int> SPINCOST = new List<int>();

	public void Awake () {
		// Loads switches 30 to 34 in order and skips any that are missing. SPINCOST can therefore
		// hold fewer than five costs.
		for (int i = 30; i <= 34; ++i) {
			S_FunctionSwitch_Tmp functionSwitch = GameDataDB.FunctionSwitchDB.GetData(i);
			if (functionSwitch != null)
			{
				SPINCOST.Add(functionSwitch.Value1);
			}
		}

		S_FunctionSwitch_Tmp functionSwitchForRefresh = GameDataDB.FunctionSwitchDB.GetData(40);
		if (functionSwitchForRefresh != null)
		{
			refreshCost.text = functionSwitchForRefresh.Value1.ToString();
		}
		RefreshSlotDataAll ();
	}

	public void RefreshSlotDataAll() {
		//get data
		slotBonusData = Project2App.instance.roleSystem.GetRoleData().slotBonusData;
		CreateRewardItems ();
		setSlotAvailableTime ();
		setSlotRefreshTime ();
	}

	public void updateSlotTime(){
		slotBonusData = Project2App.instance.roleSystem.GetRoleData().slotBonusData;
		setSlotAvailableTime ();
	}

	void Start () {
		InitPos ();
		BoxCollider maskCollider = inputMaskCollider.GetComponent<BoxCollider>();
        maskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
		closeButton.OnClickUIItem += OnCloseButtonClick;
		spinButton.OnClickUIItem += OnClickSpinButton;
		refreshButton.OnClickUIItem += OnClickRefreshButton;
		effectController.OnEffectFinish += OnEffectFinish;
	}

	void CreateRewardItems() {
		// While the prize effect is active, the rebuild retries every second, so cells are not
		// re-initialised under the open effect.
		if (effectController.gameObject.activeInHierarchy) {
			Invoke ("CreateRewardItems", 1f);
			return;
		}
		BoxCollider buttonCollider = spinButton.GetComponent<BoxCollider> ();
		// The spin button stays unclickable during the rebuild and is re-enabled only if at least
		// one cell is unclaimed.
		buttonCollider.enabled = false;
		availableItem.Clear ();
		if (itemList.Count > 0) {
			for(int i = 0; i<14; i++){
				itemList [i].init (slotBonusData);
				if (slotBonusData.state [i] == 0) {
					availableItem.Add (i);
				}
			}
		} else {
			// Places the 14 cells around a rectangle. Cells 1 to 4 step +xDis, cells 5 to 7 step
			// +yDis, cells 8 to 11 step -xDis, and cells 12 and 13 step -yDis. For example, cell 4
			// sits at (4·xDis, 0), cell 7 at (4·xDis, 3·yDis), cell 11 at (0, 3·yDis) and cell 13
			// at (0, yDis), all relative to itemRef.
			int groupMemberAmount = 4;
			int totalColAmount = 7;
			float localX = 0;
			float localY = 0;
			Vector3 orgPos = itemRef.transform.localPosition;
			for(int i = 0; i<14; i++){
				if (i == 0) {
					itemList.Add (itemRef.init (slotBonusData));
				} else {
					int remainder = i % totalColAmount;
					if (remainder <= groupMemberAmount && remainder != 0) {
						if (i < totalColAmount) {
							localX = localX + xDis;
						} else {
							localX = localX - xDis;
						}
					} else if(i <= totalColAmount) {
						localY = localY + yDis;
					} else {
						localY = localY - yDis;
					}

					GameObject dataObj = Instantiate(itemRef.gameObject) as GameObject;
					// The clone is named before init because GUISlotItem.init reads its index from
					// the name.
					dataObj.transform.name = i.ToString();
					dataObj.transform.parent = itemRef.transform.parent;
					dataObj.transform.localPosition = new Vector3 (orgPos.x + localX, orgPos.y + localY, orgPos.z);
					itemList.Add (dataObj.GetComponent<GUISlotItem>().init (slotBonusData));
				}
				if (slotBonusData.state [i] == 0) {
					availableItem.Add (i);
				}
			}
		}
		if (availableItem.Count > 0) {
			buttonCollider.enabled = true;
		}
		// Clears every cell's highlight after a rebuild.
		GUISlotItem.shineIndex = -1;
	}
		
	public System.TimeSpan GetSlotAvailableTime() {
		// Server time is local UTC plus the app's correction offset. The result is clamped so a
		// past target gives zero rather than a negative span.
		System.DateTime timeServe = System.DateTime.UtcNow + Project2App.instance.CorrectionTime;
		System.DateTime timeTarget = slotBonusData.availableTime;
		System.TimeSpan timeLeft = timeTarget - timeServe;
		if (timeLeft <= new System.TimeSpan(0)) {
			timeLeft = new System.TimeSpan (0);
		}
		return timeLeft;
	}

	public System.TimeSpan GetSlotRefreshTime() {
		System.DateTime timeServe = System.DateTime.UtcNow + Project2App.instance.CorrectionTime;
		System.DateTime timeTarget = slotBonusData.refreshTime;
		System.TimeSpan timeLeft = timeTarget - timeServe;
		if (timeLeft <= new System.TimeSpan(0)) {
			timeLeft = new System.TimeSpan (0);
		}
		return timeLeft;
	}

	void setSlotAvailableTime() {
		System.TimeSpan timeLeft = GetSlotAvailableTime();
		int freeSpinCountNumber = slotBonusData.freeSpinCount;
		// A count of 2 shows no countdown and does not reschedule, so the once-per-second refresh
		// stops only here. Counts of 0 or 1 keep ticking.
		if (freeSpinCountNumber == 2) {
			spinCost.text = GameDataDB.StrID (183);
			freeSpinCount.text = string.Format (GameDataDB.StrID (2601), freeSpinCountNumber);
			freeSpinCountDown.gameObject.SetActive (false);
		} else if (freeSpinCountNumber == 0) {
			// The IsInvoking guard keeps at most one pending call, so calls from updateSlotTime or
			// RefreshSlotDataAll do not stack timers.
			if (!IsInvoking("setSlotAvailableTime")) {
				Invoke ("setSlotAvailableTime", 1f);
			}
			// The paid cost tier follows payCount, clamped to the last configured cost; for
			// example, payCount 7 with five costs uses SPINCOST[4].
			int spinCostIndex = Mathf.Min(slotBonusData.payCount, SPINCOST.Count - 1);
			int spinCostPoint = SPINCOST[spinCostIndex];
			spinCost.text = spinCostPoint.ToString();
			freeSpinCount.text = string.Format (GameDataDB.StrID (2601), freeSpinCountNumber);
			freeSpinCountDown.gameObject.SetActive (true);
			freeSpinCountDown.text = Dalvitix2DUtility.TimeSpanToString (timeLeft) + " " + GameDataDB.StrID (2607);
		} else {
			if (!IsInvoking("setSlotAvailableTime")) {
				Invoke ("setSlotAvailableTime", 1f);
			}
			spinCost.text = GameDataDB.StrID (183);
			freeSpinCount.text = string.Format (GameDataDB.StrID (2601), freeSpinCountNumber);
			freeSpinCountDown.gameObject.SetActive (true);
			freeSpinCountDown.text = Dalvitix2DUtility.TimeSpanToString (timeLeft) + " " + GameDataDB.StrID (2607);
		}
        // Listeners receive the free-spin count and the remaining time on every tick.
        if (OnSlotAvailableTimeUpdate != null)
            OnSlotAvailableTimeUpdate(freeSpinCountNumber, timeLeft);
	}

	void setSlotRefreshTime() {
		System.TimeSpan timeLeft = GetSlotRefreshTime();
		// Reschedules itself each second regardless of the time left; Close is what cancels it.
		if (!IsInvoking("setSlotRefreshTime")) {
			Invoke ("setSlotRefreshTime", 1f);
		}
		refreshCountDown.text = GameDataDB.StrID (2606) + Dalvitix2DUtility.TimeSpanToString (timeLeft);
	}

	void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		// Input to the panel is disabled before the animated close; Open switches the layer back
		// to "GUI".
		Dalvitix2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
		base.CloseEX();
	}

	public override void Close()
	{
		// Undoes each registration made in Open and resets the scale the close animation may have
		// changed.
		base.Close();
		if( IsInvoking("setSlotRefreshTime") )
		{
			CancelInvoke("setSlotRefreshTime");
		}
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		Project2App.instance.RemoveShowTranslucentMaskMenuList( this.gameObject );
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		Project2App.instance.mapManager.EnterManageModeShow();
	}
	
	public override void OpenEX()
	{
		gameObject.SetActive(true);
		base.OpenEX();
	}

	public override void Open()
	{
		base.Open();
		Dalvitix2DUtility.ChangeLayersRecursively(transform, "GUI");
		Project2App.instance.AddShowTranslucentMaskMenuList( this.gameObject );
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		Singleton<GUIRoot>.instance.AddOpenUI (this);
		// Deactivating the effect triggers its OnDisable, which clears any prize left from a
		// previous spin.
		effectController.gameObject.SetActive (false);
	}

	public void SetRewardItemGot(int index) {
		rewardIndex = index;
		if (availableItem.Contains(rewardIndex)) {
			// Sets where damping starts, six positions before the reward, wrapped around the ring.
			// For example, with 10 available cells and the reward at position 2: 2 - 6 = -4, which
			// wraps to 6. The highlight slows from position 6 and passes 7, 8, 9, 0 and 1 before
			// landing on 2.
			dampingIdx = availableItem.IndexOf (rewardIndex) - 6;
			while (dampingIdx < 0) {
				dampingIdx += availableItem.Count;
			}
			effectController.setPrize(itemList [index]);
			rewardGot = true;
		} else {
			// An index the client does not list as available shows an error box whose OK closes
			// the panel; rewardGot stays false.
			Debug.LogError ("slot reward not sync : wish get idx " + rewardIndex);
			Singleton<GUIMessageBox>.instance.Show (GameDataDB.StrID (7202), GameDataDB.StrID (7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
		}
	}

	void OnEffectFinish() {
		itemList [rewardIndex].setState (1);
	}

	public void OnClickRefreshButton(tk2dUIItem uiItem) {
		int spinPoint = 0;
		// The refresh price is read at click time and is 0 if switch 40 is missing.
		S_FunctionSwitch_Tmp functionSwitch = GameDataDB.FunctionSwitchDB.GetData(40);
		if (functionSwitch != null)
		{
			spinPoint = functionSwitch.Value1;
		}
		//check point
		if (Project2App.instance.roleSystem.GetRoleData ().GetItemMallPoint () >= spinPoint) {
			Singleton<GUIOKCancelBox>.instance.SetTitle (string.Format (GameDataDB.StrID (2604),string.Empty));
			Singleton<GUIOKCancelBox>.instance.SetMessage (string.Format (GameDataDB.StrID (2605), Dalvitix2DUtility.TimeSpanToString(GetSlotRefreshTime()),  spinPoint.ToString () + Dalvitix2DUtility.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick (PayForRefresh);
			Singleton<GUIOKCancelBox>.instance.OpenEX ();
		} else {
			Singleton<GUIOKCancelBox>.instance.SetTitle (string.Format(GameDataDB.StrID(144)));
			Singleton<GUIOKCancelBox>.instance.SetMessage (string.Format(GameDataDB.StrID(1419)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	public void OnClickSpinButton(tk2dUIItem uiItem) {
		// Blocks a new spin while an earlier result is still pending.
		if (!rewardGot) {
			Singleton<GUIMessageBox>.instance.Show (GameDataDB.StrID (7202), GameDataDB.StrID (7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
			return;
		}
		if (slotBonusData.freeSpinCount <= 0) {
			//check point
			int spinPointIndex = Mathf.Min(slotBonusData.payCount, SPINCOST.Count - 1);
			int spinPoint = SPINCOST[spinPointIndex];
			if (Project2App.instance.roleSystem.GetRoleData ().GetItemMallPoint () >= spinPoint) {
				Singleton<GUIOKCancelBox>.instance.SetTitle (string.Format (GameDataDB.StrID (2602),string.Empty));
				Singleton<GUIOKCancelBox>.instance.SetMessage (string.Format (GameDataDB.StrID (2603), spinPoint.ToString () + Dalvitix2DUtility.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick (PayForSpin);
				Singleton<GUIOKCancelBox>.instance.OpenEX ();
			} else {
				Singleton<GUIOKCancelBox>.instance.SetTitle (string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage (string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
		} else {
			//run spin
			sendSpinRequest();
		}

	}

	void sendSpinRequest()
	{
		BoxCollider buttonCollider = spinButton.GetComponent<BoxCollider> ();
		buttonCollider.enabled = false;
		rewardGot = false;
		JsonSlot_SlotBonus.GetSlotBonus ();
		accelerating = true;
		// Every spin starts at a 0.5 s step. nextShine moves the highlight one cell at once, and
		// activating the effect controller starts its loop effects.
		spinInterval = 0.5f;
		spinTotal = 0f;
		spinning = true;
		nextShine ();
		effectController.gameObject.SetActive(true);
		
	}

	void PayForRefresh(tk2dUIItem tk2d) {
		JsonSlot_SlotBonus.RefreshSlotBonus ();
	}

	void PayForSpin(tk2dUIItem tk2d) {
		// payCount is raised locally before the request, so the displayed cost moves to the next
		// tier straight away.
		Project2App.instance.roleSystem.GetRoleData ().slotBonusData.payCount++;
		updateSlotTime();
		sendSpinRequest();
	}

	void OnGoToIAPOKClick(tk2dUIItem tk2d)
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}


	public void Update() {
		if (spinning) {
			spinTimer += Time.deltaTime;
			spinTotal += Time.deltaTime;
			// Each step, acceleration shortens the interval: 0.5, 0.4, 0.3, 0.2, 0.1, then a floor
			// of 0.05. Damping starts only when the result is known, more than 3 s have passed,
			// and the highlight is at dampingIdx; it then adds 0.2 per step up to 1.0.
			if (spinTimer >= spinInterval) {
				spinTimer = 0;
				if (accelerating) {
					//accelerate
					spinInterval -= speedUpInterval;
					if (spinInterval < minInterval) {
						spinInterval = minInterval;
					}
					if (rewardGot && spinTotal > speedUpTime && spinIndex == dampingIdx) {
						accelerating = false;
					}
				} else {
					//damping
					spinInterval += speedDnInterval;
					if (spinInterval > maxInterval) {
						spinInterval = maxInterval;
					}
				}
				// The timeout is checked before each step, so the highlight does not move on the
				// step that times out.
				if (spinTotal > SpinTimeOut) {
					spinning = false;
					Singleton<GUIMessageBox>.instance.Show (GameDataDB.StrID (7202), GameDataDB.StrID (7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
					return;
				} else {
					nextShine ();
				}

				// Finishing is tried only after 5 s with a known result, and the spin stops only
				// when the highlight is on the reward. Until then it keeps stepping at the damped
				// pace. The reward is removed from availableItem so later spins skip it, and the
				// prize pops 0.2 s after the stop.
				if (spinTotal >= totalSpinTime && rewardGot) {
					//check finish
					if (availableItem.Contains (rewardIndex)) {
						if (GUISlotItem.shineIndex == rewardIndex) {
							spinIndex = availableItem.IndexOf (rewardIndex);
							availableItem.Remove (rewardIndex);
							spinning = false;
							Invoke ("popPrize", speedDnInterval);
						}
					} else {
						Debug.LogError ("slot reward not sync : wish get idx " + rewardIndex);
						if (!rewardGot) {
							Singleton<GUIMessageBox>.instance.Show (GameDataDB.StrID (7202), GameDataDB.StrID (7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
							return;
						}
						else {
							spinning = false;
						}
					}
					// The button re-enables only once the spin has stopped and unclaimed cells
					// remain.
					spinButton.GetComponent<BoxCollider> ().enabled = !spinning && availableItem.Count > 0;
				}
			}
		}
	}

	void popPrize() {
		//show effect
		effectController.popUpPrize ();
	}

	void nextShine() {
		spinIndex++;
		// Wraps spinIndex back into the ring, and each step plays the tick sound.
		while (spinIndex >= availableItem.Count) {
			spinIndex = spinIndex - availableItem.Count;
		}
		GUISlotItem.shineIndex = availableItem [spinIndex];
		Project2App.PlaySoundEffectOneShotByGUID (20013);
	}
}
