/*
 * Shows the one selector object that matches a tile footprint size, after hiding all of them.
 */
using UnityEngine;

public class TileSelector : MonoBehaviour
{
    public GameObject[] m_Selector;

    public void SetSelector(int size)
    {
        for (int i = 0; i < m_Selector.Length; ++i)
        {
            m_Selector[i].SetActive(false);
        }

        // Sizes 1 to 4 pick elements 0 to 3, and size 6 picks element 4. Any other size, such as
        // 5, leaves every selector hidden.
        switch (size)
        {
            case 1:
                m_Selector[0].SetActive(true);
                break;
            case 2:
                m_Selector[1].SetActive(true);
                break;
            case 3:
                m_Selector[2].SetActive(true);
                break;
            case 4:
                m_Selector[3].SetActive(true);
                break;
            case 6:
                m_Selector[4].SetActive(true);
                break;
        }
    }
}
