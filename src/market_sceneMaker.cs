using System;
using UnityEngine;
using System.Collections;
using Soomla.Store;
using System.Net.Json;
using System.Collections.Generic;

public class market_sceneMaker : MonoBehaviour
{
    public GameObject   m_pLoadingPanel = null;
    public GameObject   m_pOkPanel = null;
    public GameObject   m_pYesNoPanel = null;

    public UITable      m_pTable;
    public GameObject   m_pMarketContent;

    public UILabel      m_pGoldLabel = null;
    public GameObject   m_pSpecialItem = null;
    public Emoticon     m_pSelectedEmoticon = null;
    public GameObject   m_pSalesMan;

	// Use this for initialization
	void Start ()
    {
        PlayerManager.GetInst().PushSceneStep("Market");
        m_pSelectedEmoticon = null;
        RefreshScene();

        StoreEvents.OnSoomlaStoreInitialized += new StoreEvents.Action(OnSoomlaStoreInitialized);
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;

#if !UNITY_IOS
        if (SoomlaStore.Initialized == false)
        {
            SoomlaStore.Initialize(new CashShopAssets());
        }
#endif
	}

    IEnumerator SwitchClipping()
    {
        UIPanel scrollView = m_pTable.transform.parent.GetComponent<UIPanel>();
        Vector3 originalPosition = scrollView.transform.position;
        scrollView.transform.Translate(-100, 0, 0);
        yield return new WaitForEndOfFrame();
        scrollView.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
        yield return new WaitForEndOfFrame();
        scrollView.clipping = UIDrawCall.Clipping.SoftClip;
        scrollView.transform.position = originalPosition;
    }

    public void OnSoomlaStoreInitialized()
	{
		SoomlaStore.StartIabServiceInBg ();
	}
	
	void OnDestroy(){
#if UNITY_ANDROID
		SoomlaStore.StopIabServiceInBg ();
#endif
        StoreEvents.OnSoomlaStoreInitialized -= new StoreEvents.Action(OnSoomlaStoreInitialized);
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
	}

    public void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload)
    {
        Debug.Log("구매 성공 ");
        foreach (KeyValuePair<string, string> item in payload)
        {
            Debug.Log(item.Key + " ::: " + item.Value);
        }

        // 통계
        string purchaseToken2 = String.Empty;
        if (payload.ContainsKey("purchaseToken"))
            purchaseToken2 = payload["purchaseToken"];

        string orderId = String.Empty;
        if (payload.ContainsKey("orderId"))
            orderId = payload["orderId"];

        var verifyData = SubUtil.inAppVerifyObject(payload["originalJson"], payload["signature"]);
        decimal paidAmount = 0;
        string currencyCode = string.Empty;
        if (PlayerManager.GetInst().m_strNationCode == "KR")
        {
            paidAmount = 3000;
            currencyCode = "KRW";
        }
        else
        {
            paidAmount = (decimal)2.62;
            currencyCode = "USD";
        }
        UnityEngine.Analytics.Analytics.Transaction(pvi.ItemId, paidAmount, currencyCode, orderId, purchaseToken2);
        StartCoroutine(SendPayLog(PlayerManager.GetInst().ChannelId, pvi.ItemId, currencyCode, (double)paidAmount, orderId, purchaseToken2));

        StartCoroutine(RequestWebMarketBuy(verifyData));
    }
    IEnumerator SendPayLog(string strUserId, string strItemId, string strCurrency, double dAmount, string strOrderId, string strTokenId)
    {
        string strCountry = PlayerManager.GetInst().m_strNationCode;
        string strPlatform = "etc";
        strPlatform = "Android";

        string strUrl = "http://paylog.example/send_paylog.php?user_id=" + strUserId + "&item_id=" + strItemId + "&currency=" + strCurrency + "&amount=" + dAmount + "&order_id=" + strOrderId + "&token_id=" + strTokenId + "&country=" + strCountry + "&platform=" + strPlatform;
        WWW pLogRequest = new WWW(strUrl);
        yield return pLogRequest;
    }

    public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        Debug.Log("구매 취소 ");
        m_pLoadingPanel.SetActive(false);
        m_pSpecialItem.SetActive(false);
        m_pSelectedEmoticon = null;
        OpenOkPanel("이모티콘 구매에 실패했습니다.");
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled)
                OnBack();
        }
    }

    public void OnBack()
    {
        if (m_pSpecialItem.activeSelf)
        {
            m_pSpecialItem.SetActive(false);
            m_pSelectedEmoticon = null;
        }
        else if (m_pOkPanel.activeSelf)
            OnOkPanelOkBtn();
        else if (m_pYesNoPanel.activeSelf)
            OnNo();
        else
        {
            GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;
            AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
        }
    }
    public void OpenOkPanel(string strText)
    {
        m_pOkPanel.SetActive(true);
        m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().bitmapFont = LanguageManager.GetInst().GetNguiFontData();
        m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
    }
    public void OnOkPanelOkBtn()
    {
        m_pOkPanel.SetActive(false);
    }

    public void OnTouchContent(Emoticon pEmoticon)
    {
        if (PlayerManager.GetInst().HasEmoticon(pEmoticon.GetId()))
            return;

        if (pEmoticon.GetId() == 0)
        {
            m_pSelectedEmoticon = pEmoticon;
            m_pSpecialItem.SetActive(true);
            return;
        }

        if (PlayerManager.GetInst().HasEmoticon(pEmoticon.GetId()))
            return;

        if (m_pSelectedEmoticon != null)
            return;

        if (pEmoticon.GetPriceGold() > PlayerManager.GetInst().GetGold())
        {
            OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"));
            return;
        }

        m_pSelectedEmoticon = pEmoticon;

        string emotiName = "EMOTICON_NAME_" + (pEmoticon.GetId() > 9 ? "0" : "00") + pEmoticon.GetId();
        string emotiNameKey = "EMOTICON_NAME";
        string itemBuy = "ITEM_BUY";

        OpenYesNoPanel(LanguageManager.GetInst().GetText(itemBuy) + "\n" + LanguageManager.GetInst().GetText(emotiName) + " " + LanguageManager.GetInst().GetText(emotiNameKey));
    }
    void BackBtnEnable(bool bEnable)
    {
        GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = bEnable;
    }
    void OpenYesNoPanel(string strText)
    {
        m_pYesNoPanel.SetActive(true);
        m_pYesNoPanel.transform.FindChild("Dialog/ok").gameObject.SetActive(true);
        m_pYesNoPanel.transform.FindChild("Dialog/cancel").gameObject.SetActive(true);
        m_pYesNoPanel.transform.FindChild("Dialog/Label").GetComponent<UILabel>().bitmapFont = LanguageManager.GetInst().GetNguiFontData();
        m_pYesNoPanel.transform.FindChild("Dialog/Label").GetComponent<UILabel>().text = strText;
    }
    public void OnYes()
    {
        if (m_pSelectedEmoticon == null)
            return;

        m_pYesNoPanel.SetActive(false);

        StartCoroutine(RequestWebMarketBuy(null));
    }
    public void OnNo()
    {
        m_pYesNoPanel.SetActive(false);
        m_pSelectedEmoticon = null;
    }

    public void OnBuySpecial()
    {
        m_pLoadingPanel.SetActive(true);
        StoreInventory.BuyItem("market_good_001");
    }

    IEnumerator RequestWebMarketBuy(JsonObjectCollection pVerifyData)
    {
        Emoticon pEmoticon = pVerifyData != null ? EmoticonManager.GetInst().GetEmoticonInfo(0) : m_pSelectedEmoticon;
        JsonObjectCollection pData = new JsonObjectCollection();

        if (pVerifyData != null)
		{
			pData.Add(new JsonNumericValue("type", 2));   // 1: gold, 2 : cash
			pData.Add(new JsonNumericValue("refId", 1));
            pVerifyData.Name = "inAppPaidObj";
		    pData.Add(pVerifyData);  // 결제 정보
		}
		else
		{
			pData.Add(new JsonNumericValue("type", 1));   // 1: gold, 2 : cash
			pData.Add(new JsonNumericValue("refId", m_pSelectedEmoticon.GetId()));
		}

		string strApi = "item/buy";
		WWW pMarketBuyReq = WServer.GetInst().RequestTWithOutUrlEncoding(strApi, pData.ToString()); 
		yield return pMarketBuyReq;

        if (pMarketBuyReq.error != null)
        {
            BackBtnEnable(true);
            m_pLoadingPanel.SetActive(false);
            OpenOkPanel(pMarketBuyReq.error);
            PlayerManager.GetInst().WebRequestNetError(pMarketBuyReq, strApi);
        }
        else
        {
            int iFailedType;
            bool bSuccess = PlayerManager.GetInst().ParseMarketBuyData(pMarketBuyReq.text, out iFailedType);
            if (bSuccess)
            {
                PlayerManager.GetInst().AddEmoticon(pEmoticon.GetId());
                PlayerManager.GetInst().OffsetGold(-(int)pEmoticon.GetPriceGold());
                m_pLoadingPanel.SetActive(false);
                m_pSpecialItem.SetActive(false);
                OpenOkPanel(LanguageManager.GetInst().GetText("ITEM_BUY_COMPLETE"));
                RefreshScene();
            }
            else
            {
                Debug.Log("BuyFail");

                BackBtnEnable(true);
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("구매에 실패했습니다.");
                PlayerManager.GetInst().WebRequestError(pMarketBuyReq, strApi);
            }
        }

        m_pSelectedEmoticon = null;
    }
    void RefreshScene()
    {
        m_pGoldLabel.text = PlayerManager.GetInst().GetGold().ToString();
		string strSprite = "market_chinese1";
		if (PlayerManager.GetInst().HasEmoticon(0))
			strSprite = "market_chinese2";

		m_pSalesMan.GetComponent<UISprite>().spriteName = strSprite;
        RefreshGridContent();
    }
    void RefreshGridContent()
    {
        int iCount = m_pTable.transform.childCount;
        for (int i = 0; i < iCount; ++ i)
        {
            Transform childTrans = m_pTable.transform.GetChild(0);
            DestroyImmediate(childTrans.gameObject);
        }

        foreach(KeyValuePair<int, Emoticon> item in EmoticonManager.GetInst().GetEmoticonInfoMap())
        {
            GameObject newSlot = NGUITools.AddChild(m_pTable.gameObject, m_pMarketContent);
            newSlot.GetComponent<market_marketContentScript>().InitContent(item.Value, item.Key == 0 ? false : true);
        }
        m_pTable.Reposition();
    }
}
