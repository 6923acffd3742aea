/*
 * Fills one shop slot's background, badge, item image, description and buy button from the values
 * passed to RefreshSlot.
 */
using UnityEngine;

public class shop_itemSlot : MonoBehaviour {

	shop_sceneMaker m_pSceneMaker;

	public ShopManager.Shop_BaseItem m_pMe;

	// Use this for initialization
	void Start () {
		// Looks up the root SceneMaker object by its absolute path.
		m_pSceneMaker = GameObject.Find("/SceneMaker").GetComponent<shop_sceneMaker>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick(){

	}

	/// <summary>
	/// Any nonzero iBgType or iBadgeType picks the second sprite, and an empty strBadgeName hides
	/// the badge.
	/// </summary>
	public void RefreshSlot(int iBgType, int iBadgeType, string strBadgeName, string imgName, string strExplain, int iResType, float fPrice){
		if(iBgType == 0)
			GetComponent<UISprite>().spriteName = "shop_slot";
		else GetComponent<UISprite>().spriteName = "shop_slot_char";

		if(iBadgeType == 0)
			transform.FindChild("badge").GetComponent<UISprite>().spriteName = "shop_slot_name1";
		else transform.FindChild("badge").GetComponent<UISprite>().spriteName = "shop_slot_name2";

		if(strBadgeName != string.Empty){
			transform.FindChild("badge").gameObject.SetActive(true);
			transform.FindChild("badge/Label").GetComponent<UILabel>().text = strBadgeName;
		}else{
			transform.FindChild("badge").gameObject.SetActive(false);
		}

		transform.FindChild("Sprite1").GetComponent<UISprite>().spriteName = imgName;
		transform.FindChild("Sprite1").GetComponent<UISprite>().MakePixelPerfect();

		transform.FindChild("Label").GetComponent<UILabel>().text = strExplain;

		// iResType 1 and 2 take the gem and gold icons from the main background's atlas, and 3
		// takes the price icon from this slot's own atlas; other values leave the icon unchanged.
		if(iResType == 2){
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().atlas = GameObject.Find("UI Root/Panel1/mainBg").GetComponent<UISprite>().atlas;
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().spriteName = "lobby_gold";
		}else if(iResType == 1){
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().atlas = GameObject.Find("UI Root/Panel1/mainBg").GetComponent<UISprite>().atlas;
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().spriteName = "lobby_gem";
		}else if(iResType == 3){
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().atlas = GetComponent<UISprite>().atlas;
			transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().spriteName = "shop_price";
		}		
		transform.FindChild("buyBtn/Sprite").GetComponent<UISprite>().MakePixelPerfect();
		// The format rounds to whole units with group separators, so 1500 shows as 1,500 and 0.99
		// shows as 1.
		transform.FindChild("buyBtn/Label").GetComponent<UILabel>().text = fPrice.ToString("#,##0"); 
	}
}
