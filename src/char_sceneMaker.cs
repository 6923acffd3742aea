using UnityEngine;
using Soomla.Store;
using System.Collections;
using System.Collections.Generic;
using System.Net.Json;

public class char_sceneMaker : MonoBehaviour {
	public GameObject	m_pOkPanel;
	public GameObject	m_pLoadingPanel;
    public UIGrid       m_pGrid;

    private int         m_iOldSelected;
    private List<int>   m_kCharIdList;

    public UILabel      m_pCharName;
    public UILabel      m_pCharExplain;
    public GameObject   m_pCharThum;

    public UILabel      m_pGoldLabel;
    public GameObject   m_pOkBtn;

	void Start () {
        // Character 배열 만들기.
        m_kCharIdList = new List<int>();

        // 2014.09.03
        // Center 끝으로 가는걸로 안바꾸니까,,, 사용자에게 Ok를 누르게함.
        // 본인이 가지고 있는 Character를 가리키고 있을때만 Ok 버튼을 누를 수 있게함.
        m_iOldSelected = -1; 

        PlayerManager.GetInst().PushSceneStep("Char");
        m_pGrid.GetComponent<UICenterOnChild>().onCenter = OnCenter;
        m_pGrid.GetComponent<UICenterOnChild>().onFinished = OnCenterFinished;

        RefreshCharScroll();
        StartCoroutine(AdjustCenterPos());
        RefreshScene();

		// 구매 이벤트 리스너
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		if(!SoomlaStore.Initialized){
			SoomlaStore.Initialize(new CashShopAssets ());
		}
	}
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled) {
                if (m_pOkPanel.activeSelf) {
                    OnOkBoxOkBtnClick();
                } else {
                    OnBack();
                }
            }
        }


        float cellWidth = m_pGrid.cellWidth;
        float clipCenter = m_pGrid.transform.parent.GetComponent<UIPanel>().clipOffset.x;
        for (int i = 0; i < m_pGrid.GetChildList().Count; ++i) {
            Transform child = m_pGrid.GetChild(i);
            float f = 1f - Mathf.Min(0.6f, 0.6f * Mathf.Abs(child.localPosition.x - clipCenter) / cellWidth);
            child.localScale = new Vector3(-1, 1, 1) * 1.4f * f;
        }
	}

	public void OnSoomlaStoreInitialized() {
		SoomlaStore.StartIabServiceInBg();
	}
	void OnDestroy() {
		SoomlaStore.StopIabServiceInBg();
		StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
	}

	public void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload) {
		Debug.Log("구매 성공 ");
		foreach (KeyValuePair<string, string> entry in payload) {
			Debug.Log(entry.Key + " ::: " + entry.Value);
		}

		string strToken = string.Empty;
		if (payload.ContainsKey ("purchaseToken")) {
			strToken = payload ["purchaseToken"];
		}
		string strTransactionId = string.Empty;
		if (payload.ContainsKey ("orderId")) {
			strTransactionId =payload ["orderId"];
		}

        // 0. 영수증 검증을 위한 객체를 만듭니다.
        JsonObjectCollection pVertifyObj = SubUtil.inAppVerifyObject(payload["originalJson"], payload["signature"]);

        // 영수증 검증 성공, ! ! ! 클라이언트는 구매 에러가 있어도 이 코드 블록에 들어온다 ! ! !
        decimal dAmount  = 0.0M;
        string strCurrency    = string.Empty;
        if(PlayerManager.GetInst().m_strNationCode == "KR") {
            dAmount = 1000M;
            strCurrency = "KRW";
        } else {
            dAmount = 0.99M;
            strCurrency = "USD";
        }
        
        // Trackin Code
        UnityEngine.Analytics.Analytics.Transaction( pvi.ItemId , dAmount , strCurrency , strTransactionId , strToken);
        
        StartCoroutine ( SendPayLog( PlayerManager.GetInst().ChannelId , pvi.ItemId , strCurrency ,(double) dAmount , strTransactionId , strToken ));
        
        // 1. 아이템 구매 메시지를 전송합니다. (15.02.09)
        StartCoroutine(RequestWebCharBuy(pVertifyObj));
	}

    IEnumerator SendPayLog(string strUserId, string strItemId, string strCurrency, double dAmount, string strOrderId, string strTokenId)
    {
        string strCountry = PlayerManager.GetInst().m_strNationCode;
        string strPlatform = "etc";

#if UNITY_IPHONE
            strPlatform = "iPhone";
#endif
#if UNITY_ANDROID
        strPlatform = "Android";
#endif
        string strUrl = "http://paylog.example/send_paylog.php?user_id=" + strUserId + "&item_id=" + strItemId + "&currency=" + strCurrency + "&amount=" + dAmount + "&order_id=" + strOrderId + "&token_id=" + strTokenId + "&country=" + strCountry + "&platform=" + strPlatform;
        WWW pLogRequest = new WWW(strUrl);
        yield return pLogRequest;
    }

	public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
		Debug.Log("구매 취소 ");
		m_pLoadingPanel.SetActive(false);
		OpenOkBox ("캐릭터 구매에 실패했습니다.", false);
	}

    IEnumerator AdjustCenterPos() {
        yield return new WaitForEndOfFrame();

        int iCurCharId = PlayerManager.GetInst().GetCurCharacter().GetChar().GetId();
        int iIndex = m_kCharIdList.IndexOf(iCurCharId);
        m_pGrid.GetComponent<UICenterOnChild>().springStrength = 1000f;
        m_pGrid.GetComponent<UICenterOnChild>().CenterOn(m_pGrid.GetChild(iIndex));
        m_pGrid.GetComponent<UICenterOnChild>().springStrength = 8f;
    }

    public void OnCenter(GameObject pObj) {
        int iGridIndex = m_pGrid.GetIndex(pObj.transform);

        if (m_iOldSelected != iGridIndex) {
            SoundManager.GetSingleton().PlayShot("snd_chr_select");
            m_iOldSelected = iGridIndex;

            int iCharId = m_kCharIdList[iGridIndex];
            Character pCurChar = CharManager.GetInst().GetCharInfo(iCharId);
            if (PlayerManager.GetInst().IsExistCharacter(iCharId)) {
                m_pCharName.text = LanguageManager.GetInst().GetText("CHARNAME_" + pCurChar.GetId());
                m_pCharExplain.text = "\"" + LanguageManager.GetInst().GetText("CHARVOICE_" + pCurChar.GetId()) + "\"";
                m_pOkBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
            } else {

                if (pCurChar.GetPriceByGoogle() > 0f && pCurChar.GetPriceByApple() > 0f) {
                    m_pCharName.text = LanguageManager.GetInst().GetText("CHARNAME_" + pCurChar.GetId());
                    m_pOkBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARACTER_PRICE");
                } else {
                    m_pCharName.text = "???";
                    m_pOkBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
                }
                m_pCharExplain.text = "\"...........\"";
            }
        }
    }

    public void OnCharacterChoiceOk() {
        int iCenterIndex = m_kCharIdList[m_iOldSelected];
        if (PlayerManager.GetInst().IsExistCharacter(iCenterIndex)) {
            if (iCenterIndex != PlayerManager.GetInst().GetCurCharacter().GetChar().GetId()) {
                // 캐릭터 변경을 서버에 전송한다.
                m_pLoadingPanel.SetActive(true);
                StartCoroutine(RequestWebCharMount());
            } else {
                OnBack();
            }
        } else {
            // 캐릭터 구매
            Character pCurChar = CharManager.GetInst().GetCharInfo(iCenterIndex);
            if (pCurChar.GetPriceByGoogle() > 0f && pCurChar.GetPriceByApple() > 0f) {
                m_pLoadingPanel.SetActive(true);
                StoreInventory.BuyItem("char_good_" + iCenterIndex);

            } else {
                OnBack();
            }
        }
    }

	public void OnCenterFinished() {
	}

	public void OnBack() {
        GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;
        GoToBack();
	}

    void GoToBack() {
        AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
    }

    void OpenOkBox(string strText, bool isUpgrade) {
        m_pOkPanel.SetActive(true);
        m_pOkPanel.transform.GetChild(1).FindChild("noticeLabel").GetComponent<UILabel>().text = strText;
        if(isUpgrade) {
            m_pOkPanel.transform.GetChild(1).FindChild("CancelBtn").gameObject.SetActive(true);
            m_pOkPanel.transform.GetChild(1).FindChild("UpgradeBtn").gameObject.SetActive(true);
        } else {
            m_pOkPanel.transform.GetChild(1).FindChild("OkBtn").gameObject.SetActive(true);
        }        
    }

    public void OnOkBoxOkBtnClick() {
        m_pOkPanel.transform.GetChild(1).FindChild("OkBtn").gameObject.SetActive(false);
        m_pOkPanel.transform.GetChild(1).FindChild("CancelBtn").gameObject.SetActive(false);
        m_pOkPanel.transform.GetChild(1).FindChild("UpgradeBtn").gameObject.SetActive(false);
        m_pOkPanel.SetActive(false);
    }

    private void RefreshCharScroll() {
        // 기존 Character 리스트를 정리한다.
        m_kCharIdList.Clear();

        // 기존 UI 배열 정리
        int iDelCnt = m_pGrid.transform.childCount;
        for (int i = 0; i < iDelCnt; i++) {
            Transform trChild = m_pGrid.transform.GetChild(0);
            DestroyImmediate(trChild.gameObject);
        }

        // 사용자가 보유하고 있는 Character 캐릭터를 이용하여 UI 배열.
        Dictionary<int, Character> kCharMap = CharManager.GetInst().GetCharMap();
        foreach (KeyValuePair<int, Character> iter in kCharMap) {
            // Character Sprite add to UI Grid.
            GameObject pChar = NGUITools.AddChild(m_pGrid.gameObject, m_pCharThum);
            
            // 캐릭터 리스트를 만든다.            
            m_kCharIdList.Add(iter.Key);
            
            pChar.AddComponent<UIDragScrollView>();
            pChar.GetComponent<UISprite>().spriteName = "char_" + iter.Value.GetName() + "_thumnail";
			pChar.GetComponent<UISprite>().MakePixelPerfect ();
            if (!PlayerManager.GetInst().IsExistCharacter(iter.Value.GetId()) ) {
                if( iter.Value.GetPriceByGoogle() > 0f && iter.Value.GetPriceByApple() > 0f) {
                    pChar.GetComponent<UISprite>().color = new Color(0.2f, 0.2f, 0.2f);
                } else {
                    pChar.GetComponent<UISprite>().color = Color.black;
                }
            }
        }

		m_pGrid.Reposition();
	}

    private void RefreshScene() {
        // Gold Refresh
        m_pGoldLabel.text = PlayerManager.GetInst().GetGold().ToString();

        // Count Refresh
        int iCurUnlock = 0;
        int iMaxUnlock = 0;
        foreach(KeyValuePair<int, Character> iter in CharManager.GetInst().GetCharMap()) {
            ++iMaxUnlock;
        }

        foreach(CharacterOwn eqp in PlayerManager.GetInst().GetCharacterList()) {
            ++iCurUnlock;
        }

        string strTmpText = iCurUnlock + "/" + iMaxUnlock;
        GameObject.Find("UI Root/Panel1/CharCount").GetComponent<UILabel>().text = strTmpText;

        if (m_iOldSelected != -1) {
            m_pCharExplain.text = "\"" + LanguageManager.GetInst().GetText("CHARVOICE_" + m_kCharIdList[m_iOldSelected]) + "\"";
        }
    }

 

    // 서버에서 Character를 업데이트합니다.
    private IEnumerator RequestWebCharBuy(JsonObjectCollection pVerifyData) {

        int iCharId = m_kCharIdList[m_iOldSelected];

        // Json Data
        JsonObjectCollection pData = new JsonObjectCollection();
        pData.Add(new JsonNumericValue("csvId", iCharId));
        pVerifyData.Name = "inAppPaidObj";
        pData.Add(pVerifyData);

        string strApi = "character/buy";
        WWW pCharBuyReq = WServer.GetInst().RequestTWithOutUrlEncoding(strApi, pData.ToString() );
        yield return pCharBuyReq;
        if (pCharBuyReq.error != null) {
			m_pLoadingPanel.SetActive(false);
			OpenOkBox(pCharBuyReq.error, false);
            PlayerManager.GetInst().WebRequestNetError(pCharBuyReq,strApi);
        } else {
            // 구매에 성공하였는지 검증한다.
            // 만약 성공하였다면, 받은 데이터를 서버에 셋팅한다.
            bool bSuccess = PlayerManager.GetInst().ParseCharBuyData(pCharBuyReq.text);
            if (bSuccess) {
				m_pLoadingPanel.SetActive(false);
                RefreshCharScroll();
				// 버튼 텍스트 ok로 바꾸기
				m_pOkBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
				// 통계
				UnityEngine.Analytics.Analytics.CustomEvent("CharacterBuy",new Dictionary<string, object>{{"charId", "charId:"+iCharId}});
				QuestTable.GetInst().QuestCheckCharCnt(PlayerManager.GetInst().GetCharacterList().Count);
                RefreshScene();
            } else {
				print("CharbuyFail");
				m_pLoadingPanel.SetActive(false);
				OpenOkBox("캐릭터 구매에 실패했습니다.", false);
                PlayerManager.GetInst().WebRequestError(pCharBuyReq,strApi);
            }
        }
    }

    // 서버에서 Character를 업데이트합니다.
    private IEnumerator RequestWebCharMount() {
        // Json Data
        int iCharId = m_kCharIdList[m_iOldSelected];
        JsonObjectCollection data = new JsonObjectCollection();
        data.Add(new JsonNumericValue("csvId", iCharId));
      
        string strApi = "character/mount";
        WWW shotReq = WServer.GetInst().RequestT(strApi, data.ToString());
        yield return shotReq;
        if (shotReq.error != null) {
			m_pLoadingPanel.SetActive (false);
			OpenOkBox(shotReq.error, false);
            PlayerManager.GetInst().WebRequestNetError(shotReq,strApi);
        } else {
            // 캐릭터 변경이 성공하였는지 검증한다.
            // 만약 성공하였다면, 받은 데이터를 서버에 셋팅한다.
            bool bSuccess = PlayerManager.GetInst().ParseCharMountData(shotReq.text);
            if (bSuccess) {
                PlayerManager.GetInst().SetCurCharacter(iCharId);
                OnBack();
            } else {
				print("CharMountFail");
				m_pLoadingPanel.SetActive (false);
				OpenOkBox("캐릭터 장착에 실패했습니다.", false);
                PlayerManager.GetInst().WebRequestError(shotReq,strApi);
            }
        }
    }
}
