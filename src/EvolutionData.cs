using UnityEngine;

/// <summary>
/// The widgets of one predicted evolution (keep level or normal) in GUICitizenEvolution.
/// </summary>
[System.Serializable]
public class EvolutionData
{
    public tk2dUIItem m_Button;
    public tk2dSlicedSprite m_Button_DisableSprite;
    public TextMesh m_Text;
    public TMPro.TextMeshPro m_CostText;

    public TextMesh m_LvText;
    public TextMesh m_LvFinalText;
    public TextMesh m_HPText;
    public TextMesh m_HPFinalText;
    public TextMesh m_AttackText;
    public TextMesh m_AttackFinalText;
    public TextMesh m_DefenseText;
    public TextMesh m_DefenseFinalText;
}
