/*
 * Runs the pet screen: every pet from PetManager gets a slot in the grid, and the selected pet's
 * name, description, level bar and skill bars are shown beside a large current-pet slot. Selecting
 * an owned pet makes it current locally; the server is told through pet/mount only on leaving, and
 * only if the current pet differs from m_pOldPet. Buying, levelling up and selling run as
 * coroutines that show the loading panel, then refresh the list and reselect on success.
 * m_iInfoState and m_iUpgradePrice, set while selecting, decide what the action button does.
 */
using UnityEngine;
using System.Collections;
using System.Net.Json;

public class pet_sceneMaker : MonoBehaviour
{
	public UIGrid m_pGrid;
	
	/// <summary>
	/// Slot prefab; RefreshPetList instantiates one copy per pet under m_pGrid.
	/// </summary>
	public GameObject m_pPetSlot;
	/// <summary>
	/// Large slot showing the selected pet, refreshed with State.None so it never carries a badge.
	/// </summary>
	public GameObject m_pCurPetSlot;

	public GameObject m_pPetUpgradeBtn;
	public GameObject m_pPetSellBtn;
	
	private Pet m_pSelectedPet;

	public UIPanel m_pSellDialog;

	public UIGrid m_pSkillGrid;

	public UILabel m_pPetName;
	public UILabel m_pPetExplain;
	
	public UILabel m_pUpgradePrice;

	/// <summary>
	/// Price cached by SelectPetSlot and checked against the player's gems or gold in
	/// UpgradeBtnClick.
	/// </summary>
	private int m_iUpgradePrice;
	
	/// <summary>
	/// 1 when the shown pet is owned (the button levels it up), 2 when it is not owned (the button
	/// buys it); a null selection leaves the previous value.
	/// </summary>
	private int m_iInfoState;

	public GameObject m_pLoadingPanel;

	public GameObject m_pOkPanel;

	public GameObject m_pPetLevel;

	/// <summary>
	/// Current pet at scene entry; OnBack sends pet/mount only if the current pet no longer matches
	/// it, and a successful sale resets it.
	/// </summary>
	private PetOwn m_pOldPet;
	
	// Use this for initialization
	void Start ()
	{
		PetOwn pCurPet = PlayerManager.GetInst().GetCurPet();

		if (pCurPet != null)
		{
			SelectPetSlot( pCurPet.GetPet() );
		}
		else
		{
			SelectPetSlot( null );
		}

		m_pOldPet = pCurPet;

		RefreshPetList();

		PlayerManager.GetInst().RefreshStatusBar();

		PlayerManager.GetInst().PushSceneStep("Pet");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled == true)
			{
				OnBack();
			}
		}
	}

	public void OnBack()
	{
		GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;

		// Compares PetOwn references; while the mount request runs the back button stays disabled,
		// and it is re-enabled only on failure.
		if (m_pOldPet != PlayerManager.GetInst().GetCurPet())
		{
			m_pLoadingPanel.SetActive(true);
			StartCoroutine(RequestWebPetMount());
		}	
		else
		{
			GoToBack();
		}
	}
	
	void GoToBack()
	{
		AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
	}
	
	
	/// <summary>
	/// Every widget is hidden or blanked first, so a null pet leaves an empty panel and returns
	/// before m_iInfoState is set.
	/// </summary>
	void RefreshPetInfo(Pet pPet)
	{
		// 스킬 정보
		foreach(Transform pGrid in m_pSkillGrid.GetChildList())
		{
			pGrid.gameObject.SetActive(false);
		}
		
		m_pPetName.text = System.String.Empty;
		m_pPetExplain.text = System.String.Empty;

		m_pPetSellBtn.SetActive(false);
		m_pPetUpgradeBtn.SetActive(false);

		m_pPetLevel.transform.GetChild(0).gameObject.SetActive(false);
		m_pPetLevel.transform.GetChild(1).gameObject.SetActive(false);
		
		if (pPet == null)
		{
			return;
		}
		
		if (PlayerManager.GetInst().GetPetMap().ContainsKey(pPet.GetId()))
		{
			m_pPetUpgradeBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = "pet_lvup_btn";
			m_pPetUpgradeBtn.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = "레벨 업";
			m_pPetUpgradeBtn.transform.GetComponent<UIButton>().normalSprite = "pet_lvup_btn";

			m_iInfoState = 1;

			PetOwn pPetOwn = PlayerManager.GetInst().GetPetMap()[pPet.GetId()];

			// The level-up button is hidden once the pet has reached its max level.
			if (pPetOwn.GetLevel() < pPet.GetMaxLevel())
			{
				m_pPetUpgradeBtn.SetActive(true);
			}

			m_pPetSellBtn.SetActive(true);

			m_pPetLevel.transform.GetChild(0).gameObject.SetActive(true);
			m_pPetLevel.transform.GetChild(0).GetComponent<UILabel>().text = "펫 레벨 : " + pPetOwn.GetLevel() + " / " + pPet.GetMaxLevel();

			// Fills the level bar by ratio, e.g. level 3 of max 10 gives 0.3.
			float fPercent = (float)pPetOwn.GetLevel() / (float)pPet.GetMaxLevel();
			m_pPetLevel.transform.GetChild(1).gameObject.SetActive(true);
			m_pPetLevel.transform.GetChild(1).GetComponent<UIProgressBar>().value = fPercent;
		}
		else
		{
			// Unowned pets whose limit level is above the player's level are bought with gems,
			// others with gold; e.g. limit 20 at player level 15 shows the gem button. The same
			// rule is repeated in UpgradeBtnClick, RequestWebPetBuy, SelectPetSlot and
			// RefreshSlotInfo.
			if (pPet.GetLimitLevel() > PlayerManager.GetInst().GetLevel())
			{
				m_pPetUpgradeBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = "pet_buygem_btn";
				m_pPetUpgradeBtn.transform.GetComponent<UIButton>().normalSprite = "pet_buygem_btn";
			}
			else
			{
				m_pPetUpgradeBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = "pet_buygold_btn";
				m_pPetUpgradeBtn.transform.GetComponent<UIButton>().normalSprite = "pet_buygold_btn";
			}

			m_pPetUpgradeBtn.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = "구 매";

			m_iInfoState = 2;
			
			m_pPetSellBtn.SetActive(false);
			m_pPetUpgradeBtn.SetActive(true);
		}
		
		m_pPetName.text = pPet.GetName();
		m_pPetExplain.text = pPet.GetExplain();

		// 스킬 정보
		int iSkillIdx = 0;

		PetOwn pTmpPet = PlayerManager.GetInst().GetCurPet();

		System.Collections.Generic.Dictionary<Skill.SkillType, Skill> pSkillMap = pPet.GetSkillMap();

		foreach(System.Collections.Generic.KeyValuePair<Skill.SkillType, Skill> pKey in pSkillMap)
		{
			SkillManager.SkillData pMeta = SkillManager.GetInst().GetSkillData((int)pKey.Value.GetSkillType());
			string strLabel = pMeta.m_strName;

			float fValue = 0;

			float fMax = 100;

			int iMaxLevel = ExpTable.GetInst().GetPetMaxLevel(pPet.GetId());

			// Only the equipped pet reads its value from its PetOwn; other pets show the skill's
			// minimum show value.
			if (pTmpPet != null && pTmpPet.GetPet() == pPet)
			{
				fValue = pTmpPet.GetSkillShowValue(0, pKey.Value.GetSkillType());
			}
			else
			{
				fValue = pKey.Value.GetShowValueMin(0);
			}

			// Rows are taken by index, so the skill grid needs at least as many children as the
			// pet has skills.
			Transform pGrid = m_pSkillGrid.GetChild(iSkillIdx);
			
			pGrid.gameObject.SetActive(true);
			pGrid.FindChild("name").GetComponent<UILabel>().text = strLabel;
			// The bar is the value over a fixed 100, clamped: 45 gives 0.45, 150 gives a full bar.
			pGrid.FindChild("skillBar").GetComponent<UIProgressBar>().value = Mathf.Clamp01(fValue / fMax);
			pGrid.FindChild("value").GetComponent<UILabel>().text = fValue.ToString();

			iSkillIdx++;
		}
	}

	/// <summary>
	/// Levelling up always costs gold; only buying can switch to gems. Funds are checked against
	/// m_iUpgradePrice before any request starts, so SelectPetSlot must already have set that
	/// price.
	/// </summary>
	public void UpgradeBtnClick()
	{
		// 강화 버튼인지 구입 버튼인지 확인

		int iResType = 2; // 1 = gem, 2 = gold

		if (m_iInfoState == 2) // 구입
		{
			if (m_pSelectedPet.GetLimitLevel() > PlayerManager.GetInst().GetLevel())
			{
				iResType = 1;
			}
			else
			{
				iResType = 2;
			}
		}

		if (iResType == 1)
		{
			if (PlayerManager.GetInst().isCheckGem(m_iUpgradePrice) == false)
			{
				OpenOkBox("젬이 부족합니다.");
				return;
			}
		}
		else if (iResType == 2)
		{
			if (PlayerManager.GetInst().isCheckGold(m_iUpgradePrice) == false)
			{
				OpenOkBox("골드가 부족합니다.");
				return;
			}
		}

		if (m_iInfoState == 1) // 강화
		{
			m_pLoadingPanel.SetActive(true);
			StartCoroutine(RequestWebPetUpgrade());
		}
		else if (m_iInfoState == 2) // 구입
		{
			m_pLoadingPanel.SetActive(true);
			StartCoroutine(RequestWebPetBuy());
		}

	}

	void OpenOkBox(string strText)
	{
		m_pOkPanel.SetActive(true);
		
		// The notice text lives under the panel's second child.
		m_pOkPanel.transform.GetChild(1).FindChild("noticeLabel").GetComponent<UILabel>().text = strText;
	}


	public void OnOkPanelOkBtnClick()
	{
		m_pOkPanel.SetActive(false);
	}


	IEnumerator RequestWebPetBuy()
	{
		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonNumericValue("csvId", m_pSelectedPet.GetId()));
		
		int iResType = 0;

		Pet pPet = m_pSelectedPet;
		if (pPet.GetLimitLevel() > PlayerManager.GetInst().GetLevel())
		{
			iResType = 1;
		}
		else
		{
			iResType = 2;
		}
		
		// resourceType uses 1 for gems and 2 for gold, the same values as UpgradeBtnClick.
		pData.Add(new JsonNumericValue("resourceType", iResType));
		
		string strApi = "pet/buy";
		WWW pPetBuyReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		yield return pPetBuyReq;
		print(pPetBuyReq.url);
		bool bSuccess = PlayerManager.GetInst().ParsePetBuyData(pPetBuyReq.text);
		
		if (pPetBuyReq.error != null)
		{
			m_pLoadingPanel.SetActive(false);
			
			OpenOkBox(pPetBuyReq.error);
			PlayerManager.GetInst().WebRequestNetError(pPetBuyReq, strApi);
		}
		else
		{
			// Reselecting re-runs the ownership checks, so a pet that is now in the pet map
			// becomes current and its panel switches to level-up details.
			if (bSuccess)
			{
				m_pLoadingPanel.SetActive(false);
				
				RefreshPetList();
				SelectPetSlot(m_pSelectedPet);
			}
			else
			{
				print("PetBuyFail");
				m_pLoadingPanel.SetActive(false);
				
				OpenOkBox("펫 구매에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(pPetBuyReq, strApi);
			}
		}
	}

	IEnumerator RequestWebPetMount()
	{
		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonStringValue("id", PlayerManager.GetInst().GetCurPet().GetId()));
		
		string strApi = "pet/mount";
		WWW pPetMountReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		yield return pPetMountReq;
		
		if (pPetMountReq.error != null)
		{
			m_pLoadingPanel.SetActive(false);
			// Re-enables the back button that OnBack disabled, so the player can try leaving
			// again.
			GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = true;
			
			OpenOkBox(pPetMountReq.error);
			PlayerManager.GetInst().WebRequestNetError(pPetMountReq, strApi);
		}
		else
		{
			bool bSuccess = PlayerManager.GetInst().ParsePetMountData(pPetMountReq.text);
			
			if (bSuccess)
			{
				// Leaves without hiding the loading panel, since the scene is being replaced.
				GoToBack();
			}
			else
			{
				print("PetMountFail");
				m_pLoadingPanel.SetActive(false);
				GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = true;
				
				OpenOkBox("펫 장착에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(pPetMountReq, strApi);
			}
		}
	}

	IEnumerator RequestWebPetUpgrade()
	{
		// Indexes the pet map directly, so the selected pet must be owned; m_iInfoState 1 only
		// arises for owned pets.
		PetOwn pTargetPet = PlayerManager.GetInst().GetPetMap()[m_pSelectedPet.GetId()];
		
		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonStringValue("id", pTargetPet.GetId()));
		
		string strApi = "pet/upgrade";
		WWW pPetUpReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		yield return pPetUpReq;
		
		if (pPetUpReq.error != null)
		{
			m_pLoadingPanel.SetActive(false);
			
			OpenOkBox(pPetUpReq.error);
			PlayerManager.GetInst().WebRequestNetError(pPetUpReq, strApi);
		}
		else
		{
			bool bSuccess = PlayerManager.GetInst().ParsePetUpData(pPetUpReq.text);
			
			if (bSuccess)
			{
				m_pLoadingPanel.SetActive(false);
				
				RefreshPetList();
				OpenOkBox(m_pSelectedPet.GetName() + "\n레벨 " + pTargetPet.GetLevel() + " 으로 레벨업!");
				SelectPetSlot(m_pSelectedPet);
			}
			else
			{
				print("PetUpFail");
				m_pLoadingPanel.SetActive(false);
				
				OpenOkBox("펫 강화에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(pPetUpReq, strApi);
			}
		}
	}

	IEnumerator RequestWebPetSell()
	{
		PetOwn pTargetPet = PlayerManager.GetInst().GetPetMap()[m_pSelectedPet.GetId()];
		
		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonStringValue("id", pTargetPet.GetId()));
		pData.Add(new JsonNumericValue("sellGold", pTargetPet.GetSellPrice()));
		
		string strApi = "pet/sell";
		WWW pPetSellReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		yield return pPetSellReq;
		
		if (pPetSellReq.error != null)
		{
			m_pLoadingPanel.SetActive(false);

			OnCloseSellDialog();
			OpenOkBox(pPetSellReq.error);
			PlayerManager.GetInst().WebRequestNetError(pPetSellReq, strApi);
		}
		else
		{
			bool bSuccess = PlayerManager.GetInst().ParsePetSellData(pPetSellReq.text);
			
			if (bSuccess)
			{
				m_pLoadingPanel.SetActive(false);

				OnCloseSellDialog();
				RefreshPetList();
				SelectPetSlot(m_pSelectedPet);

				// Resets the entry pet to the current one so OnBack compares against the state
				// after the sale.
				m_pOldPet = PlayerManager.GetInst().GetCurPet();
			}
			else
			{
				print("PetSellFail");
				m_pLoadingPanel.SetActive(false);

				OnCloseSellDialog();
				OpenOkBox("펫 판매에 실패했습니다.");
				PlayerManager.GetInst().WebRequestError(pPetSellReq, strApi);
			}
		}
	}

	public void SellBtnClick()
	{
		m_pSellDialog.gameObject.SetActive(true);

		// The message shows the pet name and its sell price with thousands separators from
		// SubUtil.GetCommaNum.
		PetOwn pTargetPet = PlayerManager.GetInst().GetPetMap()[m_pSelectedPet.GetId()];
		m_pSellDialog.transform.GetChild(1).FindChild("noticeLabel").GetComponent<UILabel>().text = 
			pTargetPet.GetPet().GetName() + " 펫을\n" + SubUtil.GetCommaNum(pTargetPet.GetSellPrice()) + " 골드에 판매합니다.";
	}

	public void OnCloseSellDialog()
	{
		m_pSellDialog.gameObject.SetActive(false);
	}

	public void OnSellPet()
	{
		m_pLoadingPanel.SetActive(true);
		StartCoroutine(RequestWebPetSell());
	}


	// 슬롯을 클릭했을때
	public void SelectPetSlot(Pet pPet)
	{
		m_pSelectedPet = pPet;

		// Only owned pets become the current pet; unowned ones are just shown for purchase.
		if (pPet != null && PlayerManager.GetInst().GetPetMap().ContainsKey(pPet.GetId()))
		{
			PlayerManager.GetInst().SetCurPet(pPet);
		}
	
		m_pCurPetSlot.GetComponent<pet_petSlot>().RefreshScene(pPet, pet_petSlot.State.None, false);

		PetOwn pCurPet = PlayerManager.GetInst().GetCurPet();

		// RefreshPetInfo must run before the price branch below, since it sets m_iInfoState for
		// this pet.
		RefreshPetInfo(pPet);


		if (pPet != null)
		{
			if (m_iInfoState == 1)
			{
				if (pCurPet != null)
				{
					// The level-up price comes from ExpTable, looked up by pet id and the current
					// pet's level.
					int iPrice = ExpTable.GetInst().GetPetUpgradeGold(pPet.GetId(), pCurPet.GetLevel());
					m_pUpgradePrice.text = SubUtil.GetCommaNum(iPrice);
					m_iUpgradePrice = iPrice;
				}
			}
			else if (m_iInfoState == 2)
			{
				int iPrice = 0;

				if (pPet.GetLimitLevel() > PlayerManager.GetInst().GetLevel())
				{
					iPrice = pPet.GetGemPrice();
				}
				else
				{
					iPrice = pPet.GetGoldPrice();
				}

				m_pUpgradePrice.text = SubUtil.GetCommaNum(iPrice);
				m_iUpgradePrice = iPrice;
			}
		}
		
		// The list is rebuilt so badges and the selection marker follow the new selection.
		RefreshPetList();
	}

	



	void RefreshSlotInfo(GameObject pPetObj, Pet pPet)
	{
		// Badge priority: equipped first, then owned, then a gem or gold purchase by level limit.
		pet_petSlot.State eState = pet_petSlot.State.GoldBuy;
		
		PetOwn pCurPet = PlayerManager.GetInst().GetCurPet();
		
		if (pCurPet != null && pCurPet.GetPet() == pPet)
		{
			eState = pet_petSlot.State.Equiped;
		}
		else if (PlayerManager.GetInst().GetPetMap().ContainsKey(pPet.GetId()))
		{
			eState = pet_petSlot.State.Having;
		}
		else
		{
			if ( pPet.GetLimitLevel() > PlayerManager.GetInst().GetLevel())
			{
				eState = pet_petSlot.State.GemBuy;
			}
			else
			{
				eState = pet_petSlot.State.GoldBuy;
			}
		}
		
		pPetObj.GetComponent<pet_petSlot>().RefreshScene(pPet, eState, (m_pSelectedPet == pPet));
	}
	
	void RefreshPetList()
	{
		int iCount = m_pGrid.transform.childCount;
		
		for (int i = 0; i < iCount; i++)
		{
			// Always takes index 0: DestroyImmediate removes the child at once, so the next one
			// shifts down, and the count was read before the loop.
			Transform pTrans = m_pGrid.transform.GetChild(0);
			DestroyImmediate(pTrans.gameObject);
		}
		
		foreach(System.Collections.Generic.KeyValuePair<int, Pet> pKey in PetManager.GetInst().GetPetMap())
		{
			Pet pPet = pKey.Value;
			
			GameObject pPetObj = NGUITools.AddChild(m_pGrid.gameObject, m_pPetSlot);
			
			RefreshSlotInfo(pPetObj, pPet);
		}
		
		// Reposition lays the new slots out in the grid.
		m_pGrid.Reposition();
	}
}
