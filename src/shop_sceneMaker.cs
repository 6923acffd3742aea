/*
 * Runs a shop screen where the player spends gold on a random character draw and can then equip
 * the drawn character. Pressing the pick button hides the previous result, locks the back button
 * and sends a draw request. On success, gold is deducted locally and an effect coroutine plays,
 * then builds the result view from the id kept in m_iPickedCharId. Confirming the result sends a
 * mount request for that same id and returns to the previous scene. A failure in either request is
 * shown in the OK panel and reported to PlayerManager.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using System.Net.Json;

public class shop_sceneMaker : MonoBehaviour {

	public GameObject m_pLoadingPanel;
	public GameObject m_pYesNoPanel;
	public GameObject m_pOkPanel;
	public SmoothMoves.BoneAnimation 	m_pPickEft;
	public GameObject 	m_pWhiteBg;
	public GameObject 	m_pResultBg;
	public GameObject 	m_pOkBtn;
	public GameObject 	m_pPickBtn;
	
	public UILabel 		m_pGoldLabel;
	
	/// <summary>
	/// Holds the default 0 until a draw response parses successfully; both PickEffectShow and
	/// OnPickedOkClick read it.
	/// </summary>
	private int 		m_iPickedCharId;
	
	void Start () {
		PlayerManager.GetInst().PushSceneStep("Shop");
		RefreshScene();
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape only acts while the back button's collider is enabled, so it is ignored while
			// BackBtnEnable(false) has locked it during a draw; an open OK panel is closed first
			// instead of leaving the scene.
			if(GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled == true)
			{
				if(m_pOkPanel.activeSelf)
					OnOkPanelOkBtn();
				else
					OnBack();
			}
		}		
	}
	
	public void OnBack()
	{
		// Disabling the collider before the fade stops Escape or a second click from popping
		// another scene step.
		GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;
		AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
	}
	
	public void OpenOkPanel(string strText)
	{
		m_pOkPanel.SetActive(true);
		m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
	}
	
	public void OnOkPanelOkBtn()
	{
		m_pOkPanel.SetActive(false);
	}
	
	public void OnPickedOkClick()
	{
		m_pLoadingPanel.SetActive(true);
		StartCoroutine(RequestWebCharMount(m_iPickedCharId));
	}
	
	public void OnPickBtnClick()
	{
		// Hides every part of the previous result so the next draw starts from an empty screen.
		m_pPickBtn.SetActive(false);
		m_pOkBtn.SetActive(false);
		m_pResultBg.SetActive(false);
		m_pWhiteBg.SetActive(false);
		m_pLoadingPanel.SetActive(true);
		BackBtnEnable(false);
		
		SoundManager.GetSingleton().PlayShot("snd_gacha");
		StartCoroutine(RequestWebShopBuy());
	}
	
	private void BackBtnEnable(bool bEnable)
	{
		GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = bEnable;
	}
	
	private System.Collections.IEnumerator PickEffectShow()
	{
		m_pPickEft.gameObject.SetActive(true);
		m_pPickEft.Play();
		// Timing: the effect plays 4s, the white flash starts, 0.2s later the effect is hidden and
		// the result built, and after 1.5s more the back and OK buttons work again, about 5.7s in
		// all.
		yield return new WaitForSeconds(4.0f);
		m_pWhiteBg.SetActive(true);
		m_pWhiteBg.GetComponent<TweenAlpha>().ResetToBeginning();
		m_pWhiteBg.GetComponent<TweenAlpha>().PlayForward();
		yield return new WaitForSeconds(0.1f);
		m_pPickEft.Rewind();
		yield return new WaitForSeconds(0.1f);
		m_pPickEft.gameObject.SetActive(false);
		RefreshResultBg(m_iPickedCharId);
		yield return new WaitForSeconds(1.5f);
		BackBtnEnable(true);
		m_pOkBtn.SetActive(true);
		
		// The caller deducts the price right after starting this coroutine, so this check sees the
		// reduced gold; with a price of 100, 150 gold left shows the button again and 90 keeps it
		// hidden.
		int iPickPrice = ConstManager.GetInst().GetConstValue("CHARACTER_GACHA_GOLD");
		if(PlayerManager.GetInst().GetGold() >= iPickPrice)
		{
			m_pPickBtn.SetActive(true);
		
			Vector3 kPos = m_pPickBtn.transform.localPosition;
			kPos.y = -90.0f;
			m_pPickBtn.transform.localPosition = kPos;
		}
	}
	
	private void RefreshResultBg(int iCharId)
	{
		m_pResultBg.SetActive(true);
		// A fourth child is treated as the character copy added by an earlier call; it is
		// destroyed at once so the new copy takes its place.
		if(m_pResultBg.transform.childCount == 4)
		{
			DestroyImmediate(m_pResultBg.transform.GetChild(3).gameObject);
		}
		
		Character pChar = CharManager.GetInst().GetCharInfo(iCharId);
		m_pResultBg.transform.FindChild("title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARNAME_" + pChar.GetId());
		m_pResultBg.transform.FindChild("explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARVOICE_" + pChar.GetId());
		
		CharacterOwn pCharOwn = PlayerManager.GetInst().GetCharacterOwn(iCharId);
		// A count of 1 means this draw gave the first copy, so the new badge shows; duplicates
		// hide it.
		if(pCharOwn.Count == 1)
		{
			m_pResultBg.transform.FindChild("newBadge").gameObject.SetActive(true);
		}
		else
		{
			m_pResultBg.transform.FindChild("newBadge").gameObject.SetActive(false);
		}
		
		GameObject pCharObj = CharManager.GetInst().GetCharObj(pChar.GetName()) as GameObject;
		GameObject pCharResult = GameObject.Instantiate(pCharObj.transform.FindChild(pChar.GetName()).gameObject) as GameObject;
		pCharResult.name = "charInfo";
		pCharResult.transform.parent = m_pResultBg.transform;
		// The -1 on x mirrors the character, and the factor of 120 sizes it for the UI.
		pCharResult.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f) * 120.0f;
		pCharResult.transform.localPosition = new Vector3(0.0f, -114.0f, 0.0f);
		pCharResult.GetComponent<SmoothMoves.BoneAnimation>().playAutomatically = false;
		pCharResult.GetComponent<SmoothMoves.BoneAnimation>().Play(pChar.GetName() + "_walk");
		
		SoundManager.GetSingleton().PlayShot("snd_gacha_result");
	}
	
	// 서버 통신부
	private System.Collections.IEnumerator RequestWebCharMount(int iCharId)
	{
		JsonObjectCollection collect = new JsonObjectCollection();
		// The request body carries only the character id under csvId.
		collect.Add(new JsonNumericValue("csvId", iCharId));
		
		string strApi = "character/mount";
		WWW www = WServer.GetInst().RequestT(strApi, collect.ToString());
		yield return www;
		
		if(www.error != null)
		{
			m_pLoadingPanel.SetActive(false);
			OpenOkPanel(www.error);
			PlayerManager.GetInst().WebRequestNetError(www, strApi);
		}
		else
		{
			// On success the current character is set locally and OnBack leaves the shop.
			bool bSuccess = PlayerManager.GetInst().ParseCharMountData(www.text);
			if(bSuccess)
			{
				m_pLoadingPanel.SetActive(false);
				PlayerManager.GetInst().SetCurCharacter(iCharId);
				OnBack();
			}
			else
			{
				print("CharMountFail");
				m_pLoadingPanel.SetActive(false);
				OpenOkPanel("캐릭터 장착에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(www, strApi);
			}
		}
	}
	
	private System.Collections.IEnumerator RequestWebShopBuy()
	{
		// Sent empty; the character id comes back through ParseShopBuyData.
		JsonObjectCollection collect = new JsonObjectCollection();
		int iPickedCharId = 0;
		
		string strApi = "character/gacha";
		WWW www = WServer.GetInst().RequestT(strApi, collect.ToString());
		yield return www;
		
		if(www.error != null)
		{
			// The back button is re-enabled because OnPickBtnClick locked it.
			BackBtnEnable(true);
			m_pLoadingPanel.SetActive(false);
			OpenOkPanel(www.error);
			PlayerManager.GetInst().WebRequestNetError(www, strApi);
		}
		else
		{
			bool bSuccess = PlayerManager.GetInst().ParseShopBuyData(www.text, out iPickedCharId);
			if(bSuccess)
			{
				m_iPickedCharId	= iPickedCharId;
				m_pLoadingPanel.SetActive(false);
				StartCoroutine(PickEffectShow());
				// Gold is reduced locally by the configured price, and the analytics event records
				// what remains.
				PlayerManager.GetInst().OffsetGold(-ConstManager.GetInst().GetConstValue("CHARACTER_GACHA_GOLD"));
				
				// 시스템 트래킹
				Dictionary<string, object> kEventData = new Dictionary<string, object>();
				kEventData.Add("gold", PlayerManager.GetInst().GetGold());
				Analytics.CustomEvent("PickCharacter", kEventData);
				// The quest check uses the size of the owned-character list after parsing.
				QuestTable.GetInst().QuestCheckCharCnt(PlayerManager.GetInst().GetCharacterList().Count);
				RefreshScene();
			}
			else
			{
				print("BuyFail");
				BackBtnEnable(true);
				m_pLoadingPanel.SetActive(false);
				OpenOkPanel("상점 - 구매에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(www, strApi);
			}
		}
	}	
	
	// 예스노우 패널 오픈
	private void OpenYesNoPanel(string strText, bool isOkBtn)
	{
		m_pYesNoPanel.SetActive(true);
		// isOkBtn true shows the single okBtn; false shows the buy and close pair.
		m_pYesNoPanel.transform.FindChild("Dialog/buyBtn").gameObject.SetActive(!isOkBtn);
		m_pYesNoPanel.transform.FindChild("Dialog/closeBtn").gameObject.SetActive(!isOkBtn);
		m_pYesNoPanel.transform.FindChild("Dialog/okBtn").gameObject.SetActive(isOkBtn);
		m_pYesNoPanel.transform.FindChild("Dialog/noticeLabel").GetComponent<UILabel>().text = strText;
	}

	private void OpenYesNoPanel(string strText)
	{
		OpenYesNoPanel(strText, false);
	}
	
	private void RefreshScene()
	{
		// Called at Start and after a successful draw.
		m_pGoldLabel.text = PlayerManager.GetInst().GetGold().ToString();
	}
}
