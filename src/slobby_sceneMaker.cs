using UnityEngine;
using System.Collections;
using System.Net.Json;

/// <summary>
/// 로비 씬 : 상태바, 각 씬으로 가는 버튼, 매치 서버 접속 결과
/// </summary>
public class slobby_sceneMaker : MonoBehaviour
{
	public GameObject m_pOkPanel;

	static string m_strLoadedTicket = string.Empty;		// 펫, 장비 정보를 받아 온 로그인

	void Start()
	{
		PlayerManager.GetInst().ClearSceneStep();
		PlayerManager.GetInst().PushSceneStep("SLobby");
		PlayerManager.GetInst().GoldAdderCalc();		// 게임 보상 등으로 받은 골드
		PlayerManager.GetInst().SingleGame = false;		// 사람이 다 나가 혼자 끝낸 게임은 끝났다
		PlayerManager.GetInst().RefreshStatusBar();

		if (PlayerPrefs.GetInt("tutorial", 0) == 0)		// 처음 로비에 오면 튜토리얼부터 (끝나면 Tutorial.Clear 가 1로)
		{
			Tutorial.GetInst().StartTutorial();
			return;
		}

		if (m_strLoadedTicket != PlayerManager.GetInst().GetTicket())
			StartCoroutine(RequestWebPetEquipInfo());
	}

	// 로그인이 캐릭터를 받듯이 펫과 장비를 받는다.
	IEnumerator RequestWebPetEquipInfo()
	{
		WWW pPetReq = WServer.GetInst().RequestT("pet/gets", new JsonObjectCollection().ToString());
		yield return pPetReq;
		if (pPetReq.error != null || !PlayerManager.GetInst().ParsePetData(pPetReq.text))
		{
			OpenOkPanel(LanguageManager.GetInst().GetText("CONNECT_FAILED"));
			yield break;
		}

		WWW pEquipReq = WServer.GetInst().RequestT("equip/gets", new JsonObjectCollection().ToString());
		yield return pEquipReq;
		if (pEquipReq.error != null || !PlayerManager.GetInst().ParseEquipData(pEquipReq.text))
		{
			OpenOkPanel(LanguageManager.GetInst().GetText("CONNECT_FAILED"));
			yield break;
		}
		m_strLoadedTicket = PlayerManager.GetInst().GetTicket();
	}

	void GoTo(string strScene)
	{
		AutoFade.LoadLevel(strScene, 0.3f, 0.3f, Color.black);
	}

	public void OnPlay()	{ GoTo("Mode"); }
	public void OnChar()	{ GoTo("Char"); }
	public void OnEquip()	{ GoTo("Equip"); }
	public void OnPet()		{ GoTo("Pet"); }
	public void OnShop()	{ GoTo("Shop"); }
	public void OnMarket()	{ GoTo("Market"); }

	public void OpenOkPanel(string strText)
	{
		mode_quickStartBtn pQuickStart = FindObjectOfType<mode_quickStartBtn>();	// 모드 씬: 빠른 시작의 매치 접속 실패, 웹 오류 때처럼 로딩을 닫는다
		if (pQuickStart != null) pQuickStart.m_pLoadingPanel.SetActive(false);
		m_pOkPanel.SetActive(true);
		m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
	}

	public void OnOkPanelOkBtn()
	{
		m_pOkPanel.SetActive(false);
	}

	// MatchServer 콜백
	public void Connected()
	{
		MatchServer.GetInst().GoToReadyRoom();
	}

	public void FullRoomError()
	{
		OpenOkPanel(LanguageManager.GetInst().GetText("ROOM_FULL"));
	}

	public void ConnectionFail()
	{
		OpenOkPanel(LanguageManager.GetInst().GetText("CONNECT_FAILED"));
	}
}
