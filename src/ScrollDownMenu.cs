/*
 * Drop-down menu built on a scroll list controller. SetDataToShow supplies the strings, Start
 * sizes the background to the entry count and builds the list hidden, and the button toggles the
 * list open or closed. SetDataToShow must run before Start, which reads the stored list's count.
 */
using UnityEngine;

public class ScrollDownMenu : MonoBehaviour {
	public tk2dUIItem m_ShowListButton;
	public TextMesh m_SelectedText;
	public tk2dSlicedSprite m_ListBG;
	public ScrollListDynamicListController m_ScrollListDynamicListController;
	public int m_MaxListAmount;
	protected virtual void Awake() {
		m_ShowListButton.OnClickUIItem += OnShowMenueButtonClick;
	} 
	void Start () {
		float fAdjustVertical =0f;
		int iCountToAdj =m_stringList.Count ;
		if( m_stringList.Count >m_MaxListAmount){
			iCountToAdj=m_MaxListAmount;
		}
		// The background grows by one slot height per entry beyond the first, capped at
		// m_MaxListAmount. For example, slot height 0.5 with 5 entries and a cap of 3 gives 0.5 *
		// 2 = 1.0. An empty list gives a factor of -1.
		fAdjustVertical= m_ScrollListDynamicListController.m_SlotRefObj.GetComponent<BoxCollider>().size.y * ( iCountToAdj -1 );
		
		Vector2 BGSize=m_ListBG.dimensions ;
		BGSize.y+=fAdjustVertical;
		m_ListBG.dimensions =BGSize;
		
		m_ScrollListDynamicListController.AdjustYPosition (fAdjustVertical);
		
		m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive (false);
		m_ScrollListDynamicListController.CreateListGraphics ();
		m_ScrollListDynamicListController.UpdateListGraphics ();
		m_ScrollListDynamicListController.RefreshAllListObject ();
	}
	
	void OnEnable() {
		m_ScrollListDynamicListController.m_ScrollableArea.OnScroll += m_ScrollListDynamicListController.OnScroll;
	}
	
	void OnDisable() {
		// Unity's overloaded bool check skips unsubscribing once the scroll area has been
		// destroyed.
		if (m_ScrollListDynamicListController.m_ScrollableArea) {
			m_ScrollListDynamicListController.m_ScrollableArea.OnScroll -= m_ScrollListDynamicListController.OnScroll;
		}
	}
	System.Collections.Generic.List<string> m_stringList ;
	
	public void SetDataToShow(System.Collections.Generic.List<string> stringList){
		m_stringList=stringList;
		m_ScrollListDynamicListController.SetListToShow (stringList);
	}
	
	
	public void ShowList(bool ifShowList){
		if (ifShowList) {
			m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive (true);
		} else {
			m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive (false);
		}
	}
	
	public  void SetSelectedText(int index){
		// index must lie within the list passed to SetDataToShow.
		m_SelectedText.text=m_stringList [index];
	}
	
	private void OnShowMenueButtonClick(tk2dUIItem uiItem) {
		if( m_ScrollListDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy){
			ShowList(false);
		}else{
			ShowList(true);
		}
    }
}
