using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class login_sceneMaker : MonoBehaviour
{
    public GameObject   m_pPanel1 = null;
    public GameObject   m_pOkPanel = null;
    public GameObject   m_pUpdatePanel = null;
    public GameObject   m_pLogoPanel = null;

    public UIInput       m_pIdInput = null; 
    public GameObject   m_pInputBg = null;    
    public GameObject   m_pLoadingPanel = null;
    bool    m_isExitGame = false;

    bool    m_isOpenMarket = false;
    bool    m_isLogoEnable = true;

    void Start()
    {
        LanguageManager pManager = LanguageManager.GetInst();   // 언어 정보를 가져오기 전에 현재 언어를 초기화 해주기 위해서.

        // 화면 슬립 방지
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

#if UNITY_IOS
        m_isLogoEnable = true;
#else
        m_isLogoEnable = true;
#endif

        string strVersion = "1.6.4.0";
        string strStage = "Test";
#if SHIPPING
        strStage = "Shipping";
#endif
        m_pPanel1.transform.FindChild("buildInfo").GetComponent<UILabel>().text = "Spooky Runner ver " +strVersion +" " + strStage + " Build(" + BuildSequenceNum.sequence + ")";

        m_pPanel1.SetActive(false);
        Screen.SetResolution(Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT, true);
        Application.targetFrameRate = 60;

        UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        UnityEngine.Advertisements.Advertisement.debugLevel = UnityEngine.Advertisements.Advertisement.DebugLevel.NONE;

        PlayerManager.GetInst().ChannelId = PlayerPrefs.GetString("localId");
        CallFBInit();
        StartCoroutine(StartPanel());
    }

    void CallFBInit()
    {
        FB.Init(OnInitComplete, OnHideUnity);
    }

    void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
    }

    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_pInputBg.activeSelf)
                OnCancelRegistUser();
            else
                Application.Quit();
        }
    }

    IEnumerator StartPanel()
    {
        yield return new WaitForSeconds(0.1f);
        if (m_isLogoEnable)
        {
            m_pLogoPanel.SetActive(true);
            m_pLogoPanel.transform.GetChild(0).GetComponent<TweenAlpha>().PlayForward();
            SoundManager.GetSingleton().PlayShot("snd_logo");
        }
        yield return new WaitForSeconds(m_isLogoEnable ? 4.0f : 0.01f);
        m_pLoadingPanel.SetActive(true);

        System.Random rand = new System.Random();
        int iRand = rand.Next(1, 6);
        UISprite loadingSpr = m_pLoadingPanel.transform.GetChild(2).GetComponent<UISprite>();
        loadingSpr.spriteName = "login_loading" + (iRand > 1 ? iRand.ToString() : String.Empty);
        loadingSpr.MakePixelPerfect();

        m_pPanel1.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        if(PlayerPrefs.GetInt("muteBgm", 0) == 0)
        {
            SoundManager.GetSingleton().Stop("bgm_ingame");
            SoundManager.GetSingleton().Play("bgm_outgame", true);
        }

#if UNITY_IOS
        Login();
#else
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => {
            print("GPGS Login : " + success);
            if (success)
            {
                PlayerManager.GetInst().IsChannelLogined = true;
                if (PlayerPrefs.GetString("localId") == String.Empty)
                    PlayerManager.GetInst().ChannelId = Social.localUser.id;
                PlayerPrefs.SetString("localGoogleId", Social.localUser.id);
            }
            else
            {
                if (PlayerPrefs.GetString("localGoogleId", String.Empty) != String.Empty)
                    PlayerManager.GetInst().ChannelId = PlayerPrefs.GetString("localGoogleId", String.Empty);
            }
            PreLoad();
            Login();
        });
#endif
    }

    public void OnFinishLogoFoward()
    {
        StartCoroutine(PlayLogoBack());
    }

    IEnumerator PlayLogoBack()
    {
        yield return new WaitForSeconds(1.0f);
        m_pLogoPanel.transform.GetChild(0).GetComponent<TweenAlpha>().PlayReverse();
    }

    public void OpenOkPanel(string strText)
    {
        m_pOkPanel.SetActive(true);
        m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
    }
    public void OpenUpdatePanel(string strText)
    {
        m_pUpdatePanel.SetActive(true);
        m_pUpdatePanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
    }

    public void OnUpdatePanelOkBtn()
    {
        Application.OpenURL(LanguageManager.GetInst().GetMarketLink());
    }

    public void OnOkPanelOkBtn()
    {
        m_pOkPanel.SetActive(false);
        if(m_isExitGame)
            Application.Quit();
    }

    void PreLoad()
    {
    }


    //////////////////////////////////

    // 로그인 프로토콜 3개 : regist, character/gets, login
    // 코루틴 종료 후 씬 로딩이 손쉬워서 yield return으로 처리

    void Login()
    {
        if (PlayerManager.GetInst().IsChannelLogined || PlayerManager.GetInst().ChannelId != String.Empty)
            StartCoroutine(RequestWebLogin());
        else
        {
            m_pLoadingPanel.SetActive(false);
            m_pLoadingPanel.transform.GetChild(2).gameObject.SetActive(false);
            m_pLoadingPanel.transform.GetChild(1).transform.localPosition = Vector3.zero;
            m_pInputBg.SetActive(true);
        }
    }

    public void RegistUser()
    {
        if (m_pIdInput.label.text == String.Empty)
            return;

        string error = SubUtil.CheckNickname(m_pIdInput.label);
        if (error != String.Empty)
        {
            OpenOkPanel(error);
            return;
        }
        m_pLoadingPanel.SetActive(true);
        StartCoroutine(RequestWebRegistUser(m_pIdInput.label.text));
    }

    public void OnCancelRegistUser()
    {
        m_pLoadingPanel.SetActive(true);
        StartCoroutine(RequestWebRegistUser(String.Empty));
    }

    IEnumerator RequestWebRegistUser(String strNick)
    {
        // 유저생성 통신
        JsonObjectCollection pData = new JsonObjectCollection();

        string strApi = "regist";

        int iPlatformId = 2;
        pData.Add(new JsonNumericValue("platformType", iPlatformId));

        int iChannelType = 1;
        if (PlayerManager.GetInst().IsChannelLogined)
        {
            JsonArrayCollection array = new JsonArrayCollection("channel");
            array.Add(new JsonNumericValue(iChannelType));
            JsonStringValue refId = new JsonStringValue();
            refId.Value = PlayerManager.GetInst().ChannelId;
            array.Add(refId);
            pData.Add(array);
        }

        if (strNick != String.Empty)
            pData.Add(new JsonStringValue("name", strNick));

        pData.Add(new JsonNumericValue("ver", Globals.CLIENT_VERSION));

        WWW pUserRegistReq = WServer.GetInst().Request(strApi, pData.ToString());
        yield return pUserRegistReq;

        if (pUserRegistReq.error != null)
        {
            m_pLoadingPanel.SetActive(false);
            OpenOkPanel(pUserRegistReq.error);
            PlayerManager.GetInst().WebRequestNetError(pUserRegistReq, strApi);
        }
        else
        {
            int iFailType;
            string strServerMsg;
            bool bSuccess = PlayerManager.GetInst().ParseLoginData(pUserRegistReq.text, out iFailType, out strServerMsg);

            if (iFailType == 1)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("잘못된 채널 입니다.");
            }
            else if (iFailType == 2)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("유저 정보가 이미 존재합니다.");
            }
            else if (iFailType == 3)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("닉네임이 너무 깁니다.");
            }
            else if (iFailType == 4)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel(LanguageManager.GetInst().GetText("NOT_SPECIAL_CHAR"));
            }
            else if (iFailType == 5)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel(LanguageManager.GetInst().GetText("NICK_OVERLAP"));
            }
            else if (bSuccess)
            {
                if (strNick != String.Empty)
                    PlayerManager.GetInst().SetIsNaming(true);
                StartCoroutine(RequestWebCharacterInfo());
            }
            else
            {
                Debug.Log("UserRegistFail");
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("유저를 등록하지 못했습니다.");
                PlayerManager.GetInst().WebRequestError(pUserRegistReq, strApi);
            }
        }
    }

    public void OnNickInputed()
    {
        while (m_pIdInput.label.width > 124)
        {
            m_pIdInput.value = m_pIdInput.value.Substring(0, m_pIdInput.value.Length - 1);
        }
    }

    IEnumerator RequestWebEmoticonInfo()
    {
        yield return 0;
        bool bSuccess = PlayerManager.GetInst().ParseEmoticonData(String.Empty);          //  이모티콘 정보
        StartCoroutine(RequestWebCharacterInfo());  // 성공/실패 관계없이 일단 시작
    }

    IEnumerator RequestWebCharacterInfo()
    {
        JsonObjectCollection pData = new JsonObjectCollection();

        string strApi = "character/gets";
        WWW pCharInfoReq = WServer.GetInst().RequestT(strApi, pData.ToString());
        yield return pCharInfoReq;

        if (pCharInfoReq.error != null)
        {
            m_pLoadingPanel.SetActive(false);
            OpenOkPanel(pCharInfoReq.error);
            PlayerManager.GetInst().WebRequestNetError(pCharInfoReq, strApi);
        }
        else
        {
            bool bSuccess = PlayerManager.GetInst().ParseCharacterData(pCharInfoReq.text);
        	if (bSuccess)
        	{
                Analytics.SetUserId(PlayerManager.GetInst().ChannelId);
                StartCoroutine(StartSLobby());
        	}
        	else
        	{
                Debug.Log("CharInfoFail");
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("캐릭터 정보를 가져오지 못했습니다.");
        		PlayerManager.GetInst().WebRequestError(pCharInfoReq, strApi);
        	}
        }
    }

    IEnumerator StartSLobby()
    {
        yield return new WaitForSeconds(1.0f);
        AutoFade.LoadLevel("SLobby", 0.3f, 0.3f, Color.black);
    }

    IEnumerator RequestWebLogin()
    {
	    // 로그인
        JsonObjectCollection pData = new JsonObjectCollection();

        int iPlatformId = 2;
        pData.Add(new JsonNumericValue("platformType", iPlatformId));

        int iChannelType = 0;
        if ((PlayerManager.GetInst().IsChannelLogined && PlayerPrefs.GetString("localId") == String.Empty)     // 구글 플레이나 IOS 게임 센터로 로그인한 상태에서 최초 로컬 로그인
            || (PlayerManager.GetInst().ChannelId != String.Empty && PlayerPrefs.GetString("localId") == String.Empty))       // Facebook으로 로그인한 상태에서 최초 로컬 로그인
            iChannelType = 1;       // 이 경우 새로운 유저로 간주하게 됨 (iOS의 경우 게임 센터에 로그인하지 않았기 때문에 localId로 저장한 파일을 리턴 받을 수 없음)
        pData.Add(new JsonNumericValue("channelType", iChannelType));
        pData.Add(new JsonStringValue("channelRefId", PlayerManager.GetInst().ChannelId));
        pData.Add(new JsonStringValue("lang", LanguageManager.GetInst().GetBaseLanguage()));

        pData.Add(new JsonNumericValue("ver", Globals.CLIENT_VERSION));

        string strApi = "login";
        WWW pLoginReq = WServer.GetInst().Request(strApi, pData.ToString());
        yield return pLoginReq;

        if (pLoginReq.error != null)
        {
            OpenOkPanel(LanguageManager.GetInst().GetText("CONNECT_FAILED"));
            m_isExitGame = true;
            PlayerManager.GetInst().WebRequestNetError(pLoginReq, strApi);
        }
        else
        {
            int iFailType;
            string strServerMsg;
            bool bSuccess = PlayerManager.GetInst().ParseLoginData(pLoginReq.text, out iFailType, out strServerMsg);

            if (iFailType == 1)
            {
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("잘못된 채널 입니다.");
            }
            else if (iFailType == 2)
            {
                m_pLoadingPanel.SetActive(false);
                m_pLoadingPanel.transform.GetChild(2).gameObject.SetActive(false);
                m_pLoadingPanel.transform.GetChild(1).transform.localPosition = Vector3.zero;
                m_pInputBg.SetActive(true);
            }
            else if (iFailType == 93)
                OpenUpdatePanel(strServerMsg);
            else if (iFailType == 94)
            {
                OpenOkPanel(strServerMsg);
                m_isExitGame = true;
            }
            else if(bSuccess)
            {
                StartCoroutine(RequestWebCharacterInfo());
            }
            else
            {
                Debug.Log("LoginFail");
                m_pLoadingPanel.SetActive(false);
                OpenOkPanel("로그인에 실패했습니다.");

        		PlayerManager.GetInst().WebRequestError(pLoginReq, strApi);
            }
        }
    }
}
