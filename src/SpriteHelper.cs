/*
 * Fades every tk2d sprite under one game object in or out with HOTween, and offers static helpers
 * that locate sprite collections and animations by naming rules. A component added through Init
 * caches its sprites in Awake. Each fade kills the tweens left by the previous fade before
 * starting new ones. FadeInAllThenFadeOut chains into a delayed FadeOutAll through Unity's Invoke.
 * The static part builds resource names from sprite names for citizen portraits, buildings, traps,
 * decorations and gift icons. It also computes UI screen sizes and starts endlessly looping move,
 * scale and rotate tweens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


    /// <summary>
    /// tk2d sprite object 輔助工具
    /// </summary>
    public class SpriteHelper : MonoBehaviour
    {
        private tk2dBaseSprite m_BaseSprite;
        /// <summary>
        /// Filled once in Awake, so sprites added under the object later are not faded.
        /// </summary>
        private List<tk2dBaseSprite> m_BaseSpriteList = new List<tk2dBaseSprite>();
		/// <summary>
		/// Holds the tweens of the fade in progress so the next fade can kill them before they
		/// fight over the sprite colors.
		/// </summary>
		public List<Holoville.HOTween.Tweener> m_FadeTweener = new List<Holoville.HOTween.Tweener>();
        /// <summary>
        /// These timings are static, so changing them affects every SpriteHelper. The delayed
        /// FadeOutAll uses m_FadeOutTime, after m_FadeOutWaitTime has passed.
        /// </summary>
        public static float m_FadeOutTime = 1.0f;
        public static float m_FadeInTime = 0.3f;
        public static float m_FadeOutWaitTime = 0.5f;
        
        /// <summary>
        /// Returns the existing component if there is one, so repeated calls never stack helpers on
        /// one object.
        /// </summary>
        public static SpriteHelper Init(GameObject gameObj)
        {
            SpriteHelper helper = gameObj.GetComponent<SpriteHelper>();

            if (helper == null)
                helper = gameObj.AddComponent<SpriteHelper>();

            return helper;
        }

        private void Awake()
        {
            m_BaseSprite = gameObject.transform.GetComponent<tk2dBaseSprite>();
            // Passing true also collects inactive children. GetComponentsInChildren includes the
            // root transform, so the object's own sprite is part of the list as well.
            Transform[] baseSprite = gameObject.transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform btn in baseSprite)
            {
                if (btn.GetComponent<tk2dBaseSprite>() != null)
                {
                    m_BaseSpriteList.Add(btn.GetComponent<tk2dBaseSprite>());
                }
            }

        }

        private void Start()
        {
        }

        private void Update()
        {         
        }

        private void Open()
        {
            gameObject.SetActive(true);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }

        public void FadeOutAll()
        {          
            // Invoke calls this overload by its name with no arguments, so renaming it breaks the
            // delayed fade-out started by FadeInAllThenFadeOut.
            FadeOutAll(m_FadeOutTime);
        }

        /// <summary>
        /// 淡入 (show)
        /// </summary>
        public void FadeInAll(float time)
        {
            // The object is activated first, so children that are inactive only because this
            // object was closed count as active in the loop below.
            if (!gameObject.activeInHierarchy)
            {
                Open();
            }

            if (m_FadeTweener.Count > 0)
            {
                foreach (Holoville.HOTween.Tweener tp in m_FadeTweener)
                {
                    Holoville.HOTween.HOTween.Kill(tp);
                }
                m_FadeTweener.Clear();
            }

            foreach (tk2dBaseSprite sprite in m_BaseSpriteList)
            {
                if (!sprite.gameObject.activeInHierarchy) continue;

                // Tweens to opaque white, which replaces any tint a sprite had along with
                // restoring its alpha.
                m_FadeTweener.Add(Holoville.HOTween.HOTween.To(sprite, time,
                    new Holoville.HOTween.TweenParms()
                    .Prop("color", new Color(1.0f, 1.0f, 1.0f, 1.0f))
                    .OnComplete(OnCompleteFadeInAll)));
            }
        }
        
        /// <summary>
        /// 淡出 (hide)
        /// </summary>
        public void FadeOutAll(float time)
        {
            // Unlike the fade-in, this does not activate the object. Sprites that are not active
            // in the hierarchy are skipped.
            if (m_FadeTweener.Count > 0)
            {
                foreach (Holoville.HOTween.Tweener tp in m_FadeTweener)
                {
                    Holoville.HOTween.HOTween.Kill(tp);
                }
                m_FadeTweener.Clear();
            }

            foreach (tk2dBaseSprite sprite in m_BaseSpriteList)
            {
                if (!sprite.gameObject.activeInHierarchy) continue;

                // Each sprite's tween calls OnCompleteFadeOutAll when it finishes, and that
                // deactivates the whole object.
                m_FadeTweener.Add(Holoville.HOTween.HOTween.To(sprite, time,
                    new Holoville.HOTween.TweenParms()
                    .Prop("color", new Color(1.0f, 1.0f, 1.0f, 0.0f))
                    .OnComplete(OnCompleteFadeOutAll)));

            }


           
        }

        /// <summary>
        /// 淡入再淡出 (Lv up)
        /// </summary>
        public void FadeInAllThenFadeOut(float time)
        {
            if (!gameObject.activeInHierarchy)
            {
                Open();
            }

            if (m_FadeTweener.Count > 0)
            {
                foreach (Holoville.HOTween.Tweener tp in m_FadeTweener)
                {
                    Holoville.HOTween.HOTween.Kill(tp);
                }
                m_FadeTweener.Clear();
            }

            foreach (tk2dBaseSprite sprite in m_BaseSpriteList)
            {
                // This loop checks activeSelf rather than activeInHierarchy, so it depends only on
                // each sprite's own flag.
                if (!sprite.gameObject.activeSelf) continue;

                // The completion callback receives m_FadeOutWaitTime as its first parameter and
                // uses it as the delay before fading out. With the defaults, the sprites fade in,
                // wait 0.5 s and then fade out over 1.0 s.
                m_FadeTweener.Add(Holoville.HOTween.HOTween.To(sprite, time,
                    new Holoville.HOTween.TweenParms()
                        .Prop("color", new Color(1.0f, 1.0f, 1.0f, 1.0f))
                        .OnComplete(OnCompleteTweenEventFadeOutAll,m_FadeOutWaitTime) ) );
            }
        }


        public void OnCompleteFadeInAll()
        {

        }

        public void OnCompleteFadeOutAll()
        {
            Close();
        }
        private void OnCompleteTweenEventFadeOutAll(Holoville.HOTween.TweenEvent e)
        {
            if(null != e.parms)
            {
                // Every sprite's tween completes and lands here. Cancelling the pending call means
                // only one fade-out is scheduled, timed from the last completion.
                if(IsInvoking("FadeOutAll"))
                {
                    CancelInvoke("FadeOutAll");	
                }
		
                // The parameter list comes from OnComplete as an object array; its first element
                // is the wait time, read as a float.
                Invoke("FadeOutAll",(float)(((object[])e.parms)[0]));
            }
        }

        /// <summary>
        /// 取得金錢類型的SpriteID
        /// </summary>
        public static string GetMoneySpritIdByType(ENUM_MoneyType emType)
        {
            string spriteId = string.Empty;

            // Cash and any type not listed return an empty string.
            switch (emType)
            {
                //金幣
                case ENUM_MoneyType.ENUM_MoneyType_Gold:
                    spriteId = "Icon_Gold_new";
                    break;

                //體力
                case ENUM_MoneyType.ENUM_MoneyType_SP:
                    spriteId = "Icon_SP_new";
                    break;

                //三星抽卡券
                case ENUM_MoneyType.ENUM_MoneyType_Coupon:
                    spriteId = "Icon_Ticket_new";
                    break;

                //魔法石
                case ENUM_MoneyType.ENUM_MoneyType_Cash:
                  break;

                //元寶
                case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                    spriteId = "Icon_ItemMallPoint_new";
                    break;
            }

            return spriteId;
        }

        /// <summary>
        /// 設定市民完整圖
        /// </summary>
        public static void SetCitizenWholeSprite(tk2dBaseSprite tk2dSprite, string spriteName)
        {
            if (tk2dSprite == null || spriteName == null)
            {
                return;
            }

            // The collection is chosen from the text before the first '_'. A missing collection
            // returns silently, while a missing sprite is logged.
            tk2dSpriteCollectionData data = GetCitizenCollectionDataBySpriteName(spriteName);
            if (data == null)
            {
                //找不到Collection
                return;
            }

            // GetSpriteIdByName returns the supplied default of -1 when the name is absent, which
            // is how a missing sprite is detected.
            if (data.GetSpriteIdByName(spriteName, -1) == -1)
            {
                //找不到Sprite
                Debug.LogWarning("在" +data.spriteCollectionName +"中找不到" + spriteName);
                return;
            }

            tk2dSprite.SetSprite(data, spriteName);
        }

        public static void SetCitizenWholeSprite(tk2dBaseSprite tk2dSprite, string spriteName, int starLv)
        {
            if (tk2dSprite == null || spriteName == null)
            {
                return;
            }
           
            // Star levels above 5 are clamped to 5 before the name is rebuilt.
            if (starLv >= 6)
            {
                starLv = 5;
            }

            // Expects at least one '_'. The last character of the first segment is replaced by a
            // star digit, and segments after the second are dropped. Example: "1203_ab" with
            // starLv 3 becomes "120" + "2", giving "1202_ab".
            string[] name = spriteName.Split('_');
            name[0] = name[0].Remove(name[0].Length - 1);

            char sideChar = name[0][0];
            // A first segment starting with '5' always gets digit 0, whatever the star level.
            // Other names get starLv - 1.
            if (sideChar == '5') //反派的1星是0
            {
                starLv = 0;
            }
            else
            {
                starLv--;
            }

            name[0] += starLv.ToString();
            string transSpriteName = name[0] + "_" + name[1];
            tk2dSpriteCollectionData data = GetCitizenCollectionDataBySpriteName(transSpriteName);
            if (data == null)
            {
                //找不到Collection
                return;
            }

            if (data.GetSpriteIdByName(transSpriteName, -1) == -1)
            {
                //找不到Sprite
                Debug.LogError("在" +data.spriteCollectionName +"中找不到" + transSpriteName);
                return;
            }

            tk2dSprite.SetSprite(data, transSpriteName);
        }

        /// <summary>
        /// Applies the same star-digit rewrite as SetCitizenWholeSprite, but only returns the name
        /// with a "C_" prefix and loads nothing. Example: "1203_ab" with starLv 3 gives
        /// "C_1202_ab".
        /// </summary>
        public static string GetCitizenWholeSpriteName(string spriteName, int starLv)
        {
            if (spriteName == null)
            {
                return string.Empty;
            }

            if (starLv >= 6)
            {
                starLv = 5;
            }

            string[] name = spriteName.Split('_');
            name[0] = name[0].Remove(name[0].Length - 1);

            char sideChar = name[0][0];
            if (sideChar == '5') //反派的1星是0
            {
                starLv = 0;
            }
            else
            {
                starLv--;
            }

            name[0] += starLv.ToString();
            string transSpriteName = "C_" + name[0] + "_" + name[1];

            return transSpriteName;
        }
        
        public static tk2dSpriteCollectionData GetCitizenCollectionDataBySpriteName(string spriteName)
        {
            if(spriteName == null)
            {
                return null;
            }

            // Only the part before the first '_' is used, lowercased. Example: "1202_ab" loads
            // "Portrait1202Collection". A name with no '_' returns null without loading.
            spriteName = spriteName.ToLower();
            int splitIndex = spriteName.IndexOf("_");
            if (splitIndex < 0)
            {
                return null;
            }

            string subSprite = spriteName.Substring(0, splitIndex);

            string collectionName = "Portrait" + subSprite + "Collection";

            tk2dSpriteCollectionData data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName);
            if (data == null)
            {
                Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + collectionName);
                return null;
            }
            return data;
        }

        public static tk2dSpriteCollectionData GetCitizenCollectionDataBySpriteName(int GUID)
        {
            // The number is placed directly in the name. Example: 17 loads "Portrait17Collection".
            string collectionName = "Portrait" + GUID + "Collection";

            tk2dSpriteCollectionData data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName);
            if (data == null)
            {
                Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + collectionName);
                return null;
            }

            return data;
        }

        /// <summary>
        /// 設定掉落物圖片
        /// </summary>
        /// <param name="iconSprite">icon圖片</param>
        /// <param name="starSprite">星星圖片</param>
        /// <param name="giftType">掉落類型</param>
        /// <param name="giftID">ID</param>
        public static void SetGiftIconSprite(tk2dBaseSprite iconSprite, tk2dBaseSprite starSprite, ENUM_GiftType giftType,
            int giftID)
        {
            // The star icon is hidden up front, and only the citizen case shows it again. Types
            // without a case leave the icon sprite as it was.
            if (starSprite)
            {
                starSprite.gameObject.SetActive(false);
            }

            switch (giftType)
            {
                //元寶
                case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                    {
                        tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                        iconSprite.SetSprite(collectionData, "Icon_ItemMallPoint_new");
                        iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                    break;
                //金幣                
                case ENUM_GiftType.ENUM_GiftType_Gold:
                    {
                        tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                        iconSprite.SetSprite(collectionData, "Icon_Gold_new");
                        iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                    break;
                    //體力                
                case ENUM_GiftType.ENUM_GiftType_SP:
                    {
                        tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                        iconSprite.SetSprite(collectionData, "Icon_SP_new");
                        iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                    break;
                //抽卡券
                case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                {
                    S_ItemMall_Tmp itemBaseData = GameDataDB.ItemMallDB.GetData(giftID);
                    tk2dSpriteCollectionData collectionData;
                    // The ticket icon named here lives in the common collection at normal scale.
                    // Any other ticket icon is taken from the item-mall collection and drawn at
                    // 1.2x.
                    if (itemBaseData.IconResID == "Icon_Ticket_new")
                    {
                        collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                        iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
                        iconSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                    }
                        
                    iconSprite.SetSprite(collectionData, itemBaseData.IconResID);
                }
                    break;
                //商城道具
                case ENUM_GiftType.ENUM_GiftType_Item:
                {
                    S_ItemMall_Tmp itemBaseData = GameDataDB.ItemMallDB.GetData(giftID);
                    tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                    iconSprite.SetSprite(collectionData, itemBaseData.IconResID);
                    iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
                    break;
                //市民
                case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    S_Citizen_Tmp citizenBaseData = GameDataDB.CitizenDB.GetData(giftID);
                    tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
                    iconSprite.SetSprite(collectionData, citizenBaseData.ResID);
                    iconSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1.0f);

                    // Example: StarLV 4 gives "Icon_Star4". SetSprite by name looks the sprite up
                    // in the star sprite's current collection.
                    string starSpriteStr = "Icon_Star" + citizenBaseData.StarLV.ToString();
                    if (starSprite)
                    {
                        starSprite.SetSprite(starSpriteStr);
                        starSprite.gameObject.SetActive(true);
                    }
                        
                }
                    break;
                case ENUM_GiftType.ENUM_GiftType_EP_STR:
                case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                case ENUM_GiftType.ENUM_GiftType_EP_INT:
                case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                {
                    tk2dSpriteCollectionData collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                    string spriteStr = string.Format("Icon_StarChip{0}", ((int)giftType - 7)); //taking the enum value to make icon name, be careful enum orders
                    iconSprite.SetSprite(collectionData, spriteStr);
                    iconSprite.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
                }
                    break;
                    
            }
        }

        /// <summary>
        /// 設定掉落物圖片；citizenGUID 大於 0 時以該市民的頭像顯示。回傳市民星等 (不是市民為 0)。
        /// </summary>
        public static int SetGiftIconSprite(tk2dBaseSprite iconSprite, tk2dBaseSprite starSprite, ENUM_GiftType giftType,
            int giftID, int citizenGUID)
        {
            int citizenID = 0;
            if (citizenGUID > 0)
            {
                // A positive citizenGUID overrides giftType and giftID, and the GUID is used as
                // the citizen ID for both the icon and the star lookup.
                SetGiftIconSprite(iconSprite, starSprite, ENUM_GiftType.ENUM_GiftType_Citizen, citizenGUID);
                citizenID = citizenGUID;
            }
            else
            {
                SetGiftIconSprite(iconSprite, starSprite, giftType, giftID);
                if (giftType == ENUM_GiftType.ENUM_GiftType_Citizen)
                    citizenID = giftID;
            }

            // The star level is read again from CitizenDB. Non-citizen gifts, and citizen gifts
            // whose ID is 0 or less, return 0.
            S_Citizen_Tmp citizenBaseData = citizenID > 0 ? GameDataDB.CitizenDB.GetData(citizenID) : null;
            return citizenBaseData != null ? citizenBaseData.StarLV : 0;
        }

        /// <summary>
        /// 設定建築物的圖片
        /// </summary>
        public static void SetBuildingSprite(tk2dBaseSprite tk2dSprite, S_Unit_Tmp unitTemplete)
        {
            if (tk2dSprite == null || unitTemplete == null)
            {
                return;
            }

            tk2dSpriteCollectionData data = null;
            // The collection depends on the unit type. Decorations share one "Decoration"
            // collection, a trap uses its resource ID plus "Collection", and every other type goes
            // through the "lv" naming rule.
            if(unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {   
                data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData >("Decoration");
                
            }
            else if(unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
            {
                string baseColl = unitTemplete.UnitResID + "Collection";
                data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData >(baseColl);
            }
            else
            {
                data = GetBuildingCollectionDataBySpriteName(unitTemplete.UnitResID);
            }

            if (data == null)
            {                
                return;
            }
            string spriteName = unitTemplete.UnitResID;
            // For traps the "_Idle" suffix is applied without checking that the sprite exists.
            if(unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
            {
                //陷阱要取Idle的sprite
                spriteName += "_Idle";
            }
            else if (data.GetSpriteIdByName(spriteName, -1) == -1)
            {
                //假如找不到設定的Sprite，則改取動態圖片的第12幀 (沒有第12幀的話，則改取第1幀)
                tk2dSpriteAnimation anim = GetBuildingSpriteAnimationBySpriteName(spriteName);
                // If the animation asset cannot be loaded, frame "_01" is tried directly without
                // checking for "_12".
                if (anim == null)
                {
                    spriteName += "_01";
                }
                else
                {
                    if (data.GetSpriteIdByName(spriteName + "_12", -1) != -1)
                    {
                        spriteName += "_12";
                    }
                    else
                    {
                        spriteName += "_01";
                    }
                }
                // The fallback frame must exist too; otherwise the sprite is left unchanged and a
                // warning is logged.
                if (data.GetSpriteIdByName(spriteName, -1) == -1)
                {
                    Debug.LogWarning("在" +data.spriteCollectionName +"中找不到" + spriteName);
                    return;
                }
            }
            
            tk2dSprite.SetSprite(data, spriteName);
            
            
        }

        public static tk2dSpriteCollectionData GetBuildingCollectionDataBySpriteName(string spriteName)
        {
            if (spriteName == null)
            {
                return null;
            }

            // Names containing "lv" (any case) use the lowercased text after it. Example:
            // "Farm_Lv3" gives "LV3Collection". Other names keep their original case up to the
            // first '_'. Example: "Shop_A" gives "S_ShopCollection". A name with neither "lv" nor
            // '_' makes Substring receive -1 and throw.
            string lowerName = spriteName.ToLower();
            int lvIndex = lowerName.IndexOf("lv");
            string collectionName = string.Empty;
            if (lvIndex < 0)
            {
                collectionName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Collection";
            }
            else
            {
                string subSprite = lowerName.Substring(lvIndex + "lv".Length);
                collectionName = "LV" + subSprite + "Collection";
            }
            
            tk2dSpriteCollectionData data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName);
            if (data == null)
            {
                Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + collectionName);
                return null;
            }
            return data;
        }

        public static tk2dSpriteCollectionData GetTrapCollectionDataBySpriteName(string spriteName)
        {
            if (spriteName == null)
            {
                return null;
            }

            // Uses the same naming rule as GetBuildingCollectionDataBySpriteName. Example:
            // "Spike_Lv2" gives "LV2Collection".
            string lowerName = spriteName.ToLower();
            int lvIndex = lowerName.IndexOf("lv");
            string collectionName = string.Empty;
            if (lvIndex < 0)
            {
                collectionName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Collection";
            }
            else
            {
                string subSprite = lowerName.Substring(lvIndex + "lv".Length);
                collectionName = "LV" + subSprite + "Collection";
            }
            
            tk2dSpriteCollectionData data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(collectionName);
            if (data == null)
            {
                Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + collectionName);
                return null;
            }
            return data;
        }

        /// <summary>
        /// 設定建築物的動態圖
        /// </summary>
        public static void SetBuildingSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string spriteName)
        {
            if (spriteAnimator == null || spriteName == null)
            {
                return;
            }

            tk2dSpriteAnimation anim = GetBuildingSpriteAnimationBySpriteName(spriteName);
            if (anim == null)
            {                
                return;
            }

            // The library is assigned before the clip lookup because GetClipByName searches the
            // current library. The clip must have the same name as the sprite.
            spriteAnimator.Library = anim;
     
            tk2dSpriteAnimationClip clip = spriteAnimator.GetClipByName(spriteName);
            if (clip == null)
            {
                Debug.LogWarning("找不到建築物的動態圖形: " + spriteName);
                return;
            }
            spriteAnimator.Play(clip);
          
        }

        public static void SetDecorationSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string spriteName)
        {
            // The decoration animation library is loaded from Resources on every call. The clip is
            // then looked up by spriteName.
            tk2dSpriteAnimation anim = (UnityEngine.Object) Resources.Load("Tilesets/Decoration", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;

            spriteAnimator.Library = anim;

            tk2dSpriteAnimationClip clip = spriteAnimator.GetClipByName(spriteName);
            if (clip == null)
            {
                Debug.LogWarning("找不到裝飾物的動態圖形: " + spriteName);
                return;
            }
            spriteAnimator.Play(clip);
        }

        public static tk2dSpriteAnimation GetBuildingSpriteAnimationBySpriteName(string spriteName)
        {
            if (spriteName == null)
            {
                return null;
            }

            // Uses the same "lv" rule as the collection lookup, with "Animation" in place of
            // "Collection". Example: "Farm_Lv3" loads "Tilesets/LV3Animation".
            string lowerName = spriteName.ToLower();
            int lvIndex = lowerName.IndexOf("lv");
            string animName = string.Empty;

            if (lvIndex < 0)
            {
                animName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Animation";
            }
            else
            {
                string subSprite = lowerName.Substring(lvIndex + "lv".Length);
                animName = "LV" + subSprite + "Animation";
            }
            
            tk2dSpriteAnimation anim = (UnityEngine.Object)Resources.Load("Tilesets/" + animName, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
            if (anim == null)
            {
                Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: " + animName);
                return null;
            }
            return anim;

        }

        public static void SetTrapSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string resName, string clipName)
        {
            if (spriteAnimator == null || resName == null)
            {
                return;
            }

            tk2dSpriteAnimation anim = GetTrapSpriteAnimation(resName);
            if (anim == null)
            {                
                return;
            }

            spriteAnimator.Library = anim;
     
            // Unlike the building version, the clip name is passed separately from the resource
            // name that picks the library.
            tk2dSpriteAnimationClip clip = spriteAnimator.GetClipByName(clipName);
            if (clip == null)
            {
                Debug.LogWarning("找不到陷阱的動態圖形: " + clipName);
                return;
            }
            spriteAnimator.Play(clip);
        }

        public static tk2dSpriteAnimation GetTrapSpriteAnimation(string resName)
        {
            if (resName == null)
            {
                return null;
            }
           
            // Example: resName "Spike" loads "Tilesets/TrapTileset/SpikeAnimation".
            tk2dSpriteAnimation anim = (UnityEngine.Object)Resources.Load("Tilesets/TrapTileset/" + resName + "Animation", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
            if (anim == null)
            {
                Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: " + resName);
                return null;
            }
            return anim;

        }

        /// <summary>
        /// 取得畫面高度，解析度為1024
        /// </summary>
        public static float GetScreenHeightForUI()
        {
            // Example: a native height of 1024 gives 1034.24 after the 1.01 factor below.
            float screenHeight = Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight;

            //為避免最頂和最右方有空位放大0.01倍
            screenHeight *= 1.01f;

            return screenHeight;
        }    

		/// <summary>
		/// 取得畫面寬度，解析度為1024，此width是為了背景畫面滿版所寫的函式
		/// </summary>
		public static float GetScreenWidthForUI()
		{						
            // The two rates cancel out to ceil(TargetX * nativeHeight / TargetY), which is the
            // native height stretched to the target aspect ratio. Example: native 768x1024 with
            // target 1920x1080 gives yRate 1.0547, newScreenWidth 810, xRate 2.370, and
            // ceil(1820.4) = 1821, which becomes 1839.21 after the 1.01 factor.
            float yRate = Project2App.instance.mit2DSystem.GetGUICamera().TargetResolution.y /
                          Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight;
            float newScreenWidth = (float)(Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth * yRate);

            float xRate = Project2App.instance.mit2DSystem.GetGUICamera().TargetResolution.x / newScreenWidth;

            float screenWidth = Mathf.CeilToInt(Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth * xRate);

			//為避免最頂和最右方有空位，放大0.01倍
            screenWidth *= 1.01f;

		    return screenWidth;
		}
        #region TweenFunciton
        /// <summary>
        /// 位移
        /// </summary>
        public static void MoveTo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime)
        {
            // No Id is set here, so this tween cannot be killed by Id the way the looping variants
            // can.
            Holoville.HOTween.TweenParms HOParams = new Holoville.HOTween.TweenParms();
            HOParams.Prop("localPosition", TargetPos);
            HOParams.Ease(Holoville.HOTween.EaseType.EaseInOutQuad);
            HOParams.Delay(DelayTime);
            Holoville.HOTween.HOTween.To(TargetTransform, Duration, HOParams);
        }
        /// <summary>
        /// 透過Tween讓Object去目標位置，去回來，然後不斷地重複
        /// </summary>
        public static void MoveToYoyo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime)
        {
            MoveToYoyo(TargetTransform, TargetPos, Duration, DelayTime, string.Empty);
        }
        public static void MoveToYoyo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime, string idName)
        {
            Holoville.HOTween.TweenParms HOParams = new Holoville.HOTween.TweenParms();
            // The Id lets callers find or kill this endless tween later. The short overload passes
            // an empty string.
            HOParams.Id(idName);
            HOParams.Prop("localPosition", TargetPos);
            HOParams.Ease(Holoville.HOTween.EaseType.EaseInOutQuad);
            HOParams.Delay(DelayTime);
            // -1 loops forever. Yoyo plays the move backwards on each alternate cycle.
            HOParams.Loops(-1, Holoville.HOTween.LoopType.Yoyo);
            Holoville.HOTween.HOTween.To(TargetTransform, Duration, HOParams);
        }
        /// <summary>
        /// 透過Tween讓Object去目標位置，回到起點位置，然後不斷地重複
        /// </summary>
        public static void MoveToRestart(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime = 0f)
        {
            MoveToRestart(TargetTransform, TargetPos, Duration, DelayTime, string.Empty);
        }
        public static void MoveToRestart(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime, string idName)
        {
            Holoville.HOTween.TweenParms HOParams = new Holoville.HOTween.TweenParms();
            HOParams.Id(idName);
            HOParams.Prop("localPosition", TargetPos);
            HOParams.Ease(Holoville.HOTween.EaseType.EaseInOutQuad);
            HOParams.Delay(DelayTime);
            // Restart snaps back to the start position at the end of each cycle instead of moving
            // back.
            HOParams.Loops(-1, Holoville.HOTween.LoopType.Restart);
            Holoville.HOTween.HOTween.To(TargetTransform, Duration, HOParams);
        }
        /// <summary>
        /// 大小縮放
        /// </summary>
        public static void ScaleToYoyo(Transform TargetTransform, Vector3 ScaleTarget, float Duration, float DelayTime)
        {
            ScaleToYoyo(TargetTransform, ScaleTarget, Duration, DelayTime, string.Empty);
        }
        public static void ScaleToYoyo(Transform TargetTransform, Vector3 ScaleTarget, float Duration, float DelayTime, string idName)
        {
            Holoville.HOTween.TweenParms HOParams = new Holoville.HOTween.TweenParms();
            HOParams.Id(idName);
            HOParams.Prop("localScale", ScaleTarget);
            HOParams.Ease(Holoville.HOTween.EaseType.EaseInOutQuad);
            HOParams.Delay(DelayTime);
            HOParams.Loops(-1, Holoville.HOTween.LoopType.Yoyo);
            Holoville.HOTween.HOTween.To(TargetTransform, Duration, HOParams);
        }

        public static void RotateToYoyo(Transform TargetTransform, Quaternion RotateTarget, float Duration, float DelayTime, string idName)
        {
            Holoville.HOTween.TweenParms HOParams = new Holoville.HOTween.TweenParms();
            HOParams.Id(idName);
            HOParams.Prop("localRotation", RotateTarget);
            HOParams.Ease(Holoville.HOTween.EaseType.Linear);
            HOParams.Delay(DelayTime);
            // Incremental loops add the same rotation again on each cycle instead of reversing it.
            // With linear easing the object keeps turning at a steady rate.
            HOParams.Loops(-1, Holoville.HOTween.LoopType.Incremental);

            Holoville.HOTween.HOTween.To(TargetTransform, Duration, HOParams);
        }

        public static void SetAlpha(tk2dBaseSprite sprite, int alphaValue)
        {
            // Maps 0 to 255 onto 0 to 1. Example: 128 gives about 0.502.
            SetAlpha(sprite, alphaValue / 255f);
        }

        public static void SetAlpha(tk2dBaseSprite sprite, float alphaRate)
        {
            // The color is read into a local copy, changed and assigned back, because editing the
            // returned struct would not change the sprite.
            Color tmpColor = sprite.color;
            tmpColor.a = alphaRate;
            sprite.color = tmpColor;
        }

        #endregion
    }
