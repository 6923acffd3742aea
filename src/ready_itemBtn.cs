/*
 * Toggle button for one ready item, priced through ReadyItemManager by its item type. Turning it
 * on without enough gold shows a message and switches the toggle back off. Refresh sets its image
 * from the item or an empty-slot sprite.
 */
using UnityEngine;
using System.Collections;

public class ready_itemBtn : MonoBehaviour
{
	public ReadyItem.ItemType m_eItemType;


	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public int GetGold()
	{
		ReadyItem pTarget = ReadyItemManager.GetInst().GetReadyItem((int)m_eItemType);
		int iGold = pTarget.GetGold();
		
		return iGold;
	}
	
	public bool IsSelected()
	{
		return GetComponent<UIToggle>().value;
	}
	
	public void OnClick()
	{
		ready_sceneMaker pSceneMaker = GameObject.Find("/SceneMaker").GetComponent<ready_sceneMaker>();
		
		if (PlayerManager.GetInst().isCheckGold(GetGold()) == false && IsSelected())
		{
			pSceneMaker.OpenOkPanel("골드가 부족합니다.");
			
			StartCoroutine(SetCheckValue(false));
			return;
		}
	}

	IEnumerator SetCheckValue(bool bValue)
	{
		// Waits for the end of the frame so the reset comes after this frame's click handling on
		// the toggle.
		yield return new WaitForEndOfFrame();
		
		GetComponent<UIToggle>().value = bValue;
	}

	public void Refresh(ReadyItem pRItem)
	{
		string strImgPath = System.String.Empty;

		if (pRItem != null)
		{
			strImgPath = "ready_item" + pRItem.GetImgId() + "_btn";
		}
		else
		{
			strImgPath = "ready_sitem_empty_btn";
		}

		transform.FindChild("Background").GetComponent<UISprite>().spriteName = strImgPath;
		// Also sets the button's normal sprite so the image stays after hover or press states.
		GetComponent<UIButton>().normalSprite = strImgPath;
	}

}
