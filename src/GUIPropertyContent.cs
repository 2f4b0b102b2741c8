/*
 * Shows four player resources on a bar: gold, soul, diamond and star chip.
 * updateValueWithAnimation tweens the shown number from what the text currently reads to the new
 * value over 1.5 s and pulses the icon. Each tween step passes through a per-type callback into
 * updateValue. updateValue writes the number with thousand separators, and for gold and soul also
 * the max label and fill bar taken from role data. The diamond add button opens the item mall's
 * purchase screen.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Selects which resource row updateValueWithAnimation and updateValue act on.
/// </summary>
public enum ENU_PROPERTY
{
	ENU_PROPERTY_GOLD,
	ENU_PROPERTY_SOUL,
	ENU_PROPERTY_DIAMOND,
	ENU_PROPERTY_STAR_CHIP
};

public class GUIPropertyContent : MonoBehaviour
{
	public tk2dSprite m_GoldIcon;
	public TextMeshPro m_GoldNumText;
	public TextMeshPro m_GoldMaxNumText;
	public tk2dUIProgressBar m_GoldProgBar;

	public tk2dSprite m_SoulIcon;
	public TextMeshPro m_SoulNumText;
	public TextMeshPro m_SoulMaxNumText;
	public tk2dUIProgressBar m_SoulProgBar;

	public tk2dSprite m_DiamondIcon;
	public TextMeshPro m_DiamondNumText;
	public tk2dUIItem m_DiamondAddBtn;

	public tk2dSprite m_StarChipIcon;
	public TextMeshPro m_StarChipNumText;


	void Start()
	{
		m_DiamondAddBtn.OnClickUIItem += PressAddDiamondBtn;
	}

	void Update()
	{
		
	}

	void PressAddDiamondBtn( tk2dUIItem uiItem )
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}

	/// <summary>
	/// The start value comes from parsing the text on screen. float.Parse accepts thousand
	/// separators of the current culture, so "1,200" reads as 1200. Example: with endValue 1500,
	/// the number counts 1200→1500 over 1.5 s.
	/// </summary>
	public void updateValueWithAnimation(ENU_PROPERTY type, int endValue)
	{
		float animeDuring = 1.5f;
		// The pulse goes up to 1.2× in 0.5 s and back in 0.5 s, so it ends a half second before
		// the number tween.
		float scaleDuring = animeDuring / 3.0f;
		Vector3 bigScale = new Vector3(1.2f, 1.2f, 1.0f);
		Vector3 normalScale = new Vector3(1.0f, 1.0f, 1.0f);
		switch(type)
		{			
			case ENU_PROPERTY.ENU_PROPERTY_GOLD:	
				// If a needed reference is missing, the method returns without starting any tween.
				// For gold, the check covers the max label rather than the number text.
				if (m_GoldMaxNumText == null || m_GoldIcon == null)
				{
					return;
				}
				// do scalre and value animation
				DOTween.To(updateGoldValueWithAnimaton, float.Parse(m_GoldNumText.text), (float)endValue, animeDuring);
				DOTween.Sequence().Append(m_GoldIcon.transform.DOScale(bigScale, scaleDuring).SetEase(Ease.InElastic, 0.3f, 0f))
																				.Append(m_GoldIcon.transform.DOScale(normalScale, scaleDuring).SetEase(Ease.OutElastic, 0.3f, 0f));
				break;	
			case ENU_PROPERTY.ENU_PROPERTY_SOUL:
				if (m_SoulNumText == null || m_SoulIcon == null)
				{
					return;
				}
				// do scalre and value animation
				DOTween.To(updateSoulValueWithAnimaton, float.Parse(m_SoulNumText.text), (float)endValue, animeDuring);
				DOTween.Sequence().Append(m_SoulIcon.transform.DOScale(bigScale, scaleDuring).SetEase(Ease.InElastic, 0.3f, 0f))
																				.Append(m_SoulIcon.transform.DOScale(normalScale, scaleDuring).SetEase(Ease.OutElastic, 0.3f, 0f));
				break;	
			case ENU_PROPERTY.ENU_PROPERTY_DIAMOND:	
				if (m_DiamondNumText == null || m_DiamondIcon == null)
				{
					return;
				}
				// do scalre and value animation
				DOTween.To(updateDiamondValueWithAnimaton, float.Parse(m_DiamondNumText.text), (float)endValue, animeDuring);
				DOTween.Sequence().Append(m_DiamondIcon.transform.DOScale(bigScale, scaleDuring).SetEase(Ease.InElastic, 0.3f, 0f))
																				.Append(m_DiamondIcon.transform.DOScale(normalScale, scaleDuring).SetEase(Ease.OutElastic, 0.3f, 0f));
				break;
			case ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP:
                if (m_StarChipNumText == null || m_StarChipIcon == null)
                {
                    return;
                }
				DOTween.To(updateStarChipValueWithAnimaton, float.Parse(m_StarChipNumText.text), (float)endValue, animeDuring);
				DOTween.Sequence().Append(m_StarChipIcon.transform.DOScale(bigScale, scaleDuring).SetEase(Ease.InElastic, 0.3f, 0f))
																				.Append(m_StarChipIcon.transform.DOScale(normalScale, scaleDuring).SetEase(Ease.OutElastic, 0.3f, 0f));
				break;
			default:
				Debug.LogError("Get wrong type value in updateValueWithAnimaton()");
				break;
		}
	}

	/// <summary>
	/// Each callback truncates the tweened float toward zero before display, so 1234.9 shows as
	/// 1,234.
	/// </summary>
	private void updateGoldValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, (int)value);
	}

	private void updateSoulValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, (int)value);
	}
			
	private void updateDiamondValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, (int)value);
	}

	private void updateStarChipValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, (int)value);
	}

	/// <summary>
	/// Each row's texts are formatted with "N0": grouped digits and no decimals.
	/// </summary>
	public void updateValue(ENU_PROPERTY type, int value)
	{
		int maxValue = 0;
		switch(type)
		{
			case ENU_PROPERTY.ENU_PROPERTY_GOLD:
				if (m_GoldMaxNumText == null)
				{
					return;
				}
				// Example: value 500 and max 2000 give the labels "500" and "MAX: 2,000" and a bar
				// fill of 0.25. A max of 0 divides by zero in the float fill.
				maxValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
				m_GoldMaxNumText.text = "MAX: "+ string.Format("{0:N0}", (object)maxValue);
				m_GoldNumText.text = string.Format("{0:N0}", (object)value);
				m_GoldProgBar.Value = (float)value / (float)maxValue;
				break;
			case ENU_PROPERTY.ENU_PROPERTY_SOUL:
				if (m_SoulMaxNumText == null)
				{
					return;
				}
				maxValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
				m_SoulMaxNumText.text = "MAX: " + string.Format("{0:N0}", (object)maxValue);
				m_SoulNumText.text = string.Format("{0:N0}", (object)value);
				m_SoulProgBar.Value = (float)value / (float)maxValue;
				break;
			// Diamond and star chip have no max or bar, so only the number text changes.
			case ENU_PROPERTY.ENU_PROPERTY_DIAMOND:
				if (m_DiamondNumText == null)
				{
					return;
				}
				if (m_DiamondNumText)
				{
					m_DiamondNumText.text = string.Format("{0:N0}", (object)value);
				}
				break;
			case ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP:
				if (m_StarChipNumText == null)
				{
					return;
				}
				if (m_StarChipNumText)
				{
					m_StarChipNumText.text = string.Format("{0:N0}", (object)value);
				}
				break;
			default:
				Debug.LogError("Get wrong type value in updateValue");
				break;
		}
	}

	/// <summary>
	/// Only the button component's enabled flag changes; the icon and number stay as they are.
	/// </summary>
	public void SetEnable(bool enable)
	{
		m_DiamondAddBtn.enabled = enable;
	}
}  // class GUIPropertyContent 
