/*
 * Starts a quick match: a click shows the loading panel and posts a room/join request for league 1
 * on the configured channel. A network error hides the panel and shows the error through the scene
 * maker. Otherwise the reply's data.room host and port are used to connect MatchServer, whose
 * Update is pumped every frame from here. After a successful request the loading panel is left
 * showing.
 */
using UnityEngine;
using System.Collections;
using System.Net.Json;

public class mode_quickStartBtn : MonoBehaviour
{
	public GameObject m_pLoadingPanel;

	public mode_sceneMaker m_pSceneMaker;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		MatchServer.GetInst().Update();
	}
	
	void OnClick()
	{
		m_pLoadingPanel.SetActive(true);

		StartCoroutine(MatchRequest());
	}

	IEnumerator MatchRequest()
	{
		User pMe = UserManager.GetInst().m_pMe;

		JsonObjectCollection pData = new JsonObjectCollection();
		pData.Add(new JsonNumericValue("leagueCsvId", 1));
		pData.Add(new JsonNumericValue("channel", Globals.CHANNEL_NUMBER));

		string strApi = "room/join";
		WWW kMatchReq = WServer.GetInst().RequestT(strApi, pData.ToString());
		// Suspends the coroutine until the WWW request finishes; error and text are read only
		// after this.
		yield return kMatchReq;

		if (kMatchReq.error != null)
		{
			m_pLoadingPanel.SetActive(false);
			
			m_pSceneMaker.OpenOkPanel(kMatchReq.error);
			PlayerManager.GetInst().WebRequestNetError(kMatchReq, strApi);
		}
		else
		{
			ParseMatchResult(kMatchReq.text);
		}
	}

	void ParseMatchResult(string jsonData)
	{
		print(jsonData);
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pJsonData = (JsonObjectCollection)pParser.Parse(jsonData);
		if (SubUtil.FailCheckLog(pJsonData))
		{
			m_pLoadingPanel.SetActive(false);
			m_pSceneMaker.OpenOkPanel(LanguageManager.GetInst().GetText("CONNECT_FAILED"));
			return;
		}
		// Reads data.room from the reply; int.Parse below throws if port or userCnt is not an
		// integer string.
		JsonObjectCollection pData = (JsonObjectCollection)pJsonData["data"];
		JsonObjectCollection pMatchData = (JsonObjectCollection)pData["room"];
		string strIP = pMatchData["host"].GetValue().ToString();
		int iPort = int.Parse(pMatchData["port"].GetValue().ToString());
		bool bStart = (pMatchData["isStart"].GetValue().ToString() == "True" ? true : false);
		int iCurCount = int.Parse(pMatchData["userCnt"].GetValue().ToString());


		MatchServer.GetInst().m_isPingCheck = true;
		MatchServer.GetInst().Connect(strIP, iPort);

		print(strIP + ":" + iPort);
	}

	void LateUpdate ()
	{
		if (AutoClick.autoClick.skipModeScene)
		{
			StartCoroutine(BtnClickAfterDelay());
			// The flag is cleared right after scheduling, so each time it is set only one delayed
			// OnClick runs.
			AutoClick.autoClick.skipModeScene = false;
		}
	}

	IEnumerator BtnClickAfterDelay()
	{
		yield return new WaitForSeconds(AutoClick.autoClick.btnDelay);
		
		OnClick();
	}
}
