/*
 * Shows a star-chip icon and its count, either set at once or counted up by a tween while the icon
 * pulses.
 */
using UnityEngine;
using DG.Tweening;

public class GUIStarChipFrame : MonoBehaviour {

    #region Attribute
    public tk2dSprite m_Icon;
    public TMPro.TextMeshPro m_AmountText;

    private int m_Amount;
    #endregion //Attribute

    #region Process
    // Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
    #endregion //Process

    #region Method
    public void SetStarChip(int type, int amount)
    {
        SetStarChipType(type);
        SetStarChipAmount(amount);
    }

    public void SetStarChipType(int type)
    {
        // The sprite name is built from the type; for example, type 3 asks for Icon_StarChip3.
        string name = string.Format("Icon_StarChip{0}", type);
        m_Icon.SetSprite(name);
    }

    public void SetStarChipAmount(int amount)
    {
        m_Amount = amount;
        m_AmountText.text = amount.ToString();
    }

    public void SetStarChipAmountWithAnimaton(int amount)
    {
        float sec = 1.5f;
        float scaleSec = 0.5f;
        Vector3 zoomoutScale = new Vector3(1.2f, 1.2f, 1.0f);
        Vector3 zoominScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Counts from the number now shown in the text to the new amount over 1.5 seconds, writing
        // each step through UpdateAmount. At the same time the icon scales out to 1.2x and back to
        // 1x, 0.5 seconds each.
        DG.Tweening.DOTween.To(UpdateAmount, float.Parse(m_AmountText.text), (float)amount, sec);
        DG.Tweening.DOTween.Sequence().Append(
            m_Icon.transform.DOScale(zoomoutScale, scaleSec).SetEase(DG.Tweening.Ease.InElastic, 0.3f, 0f)).Append(
                m_Icon.transform.DOScale(zoominScale, scaleSec).SetEase(DG.Tweening.Ease.OutElastic, 0.3f, 0f));
         
    }

    void UpdateAmount(float amount)
    {
        // N0 rounds to a whole number and uses the current culture's group separators.
        m_AmountText.text = string.Format("{0:N0}", amount);
    }
    #endregion //Method
}
