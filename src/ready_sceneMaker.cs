/*
 * Drives the pre-game room screen: it shows the room's players and a chat log, pumps the match
 * server connection every frame, and runs a start countdown. The room master's Play broadcasts a
 * start message, and other clients enter Play when RecvMsg sees that message. Update ticks the
 * countdown about once a second and calls RealStart when it reaches zero. RefreshUserList cancels
 * a running countdown. A detected disconnect opens a notice whose OK button returns to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Net.Json;
using System.Collections.Generic;

public class ready_sceneMaker : MonoBehaviour {

	public GameObject m_pPlayBtn;
	public UIGrid m_pGrid;
	public UIGrid m_pChatGrid;
	public GameObject m_pLoadingPanel;
	public GameObject m_pOkPanel;
	/// <summary>
	/// Seconds left in the start countdown; Play sets it and Update lowers it, never below zero.
	/// </summary>
	private int m_iStartCount;

	public UILabel m_pRoomName;
	/// <summary>
	/// Set once a disconnect is noticed, so the notice opens only once and the OK button leaves the
	/// room instead of just closing the panel.
	/// </summary>
	bool m_isDisCheck = false;

	/// <summary>
	/// True while the countdown runs; OnBack does nothing while it is set.
	/// </summary>
	bool m_isStarted;
	float m_fCountTimer;

	TouchScreenKeyboard m_pChatKeyboard;

	void Start(){
		m_pRoomName.text = MatchServer.GetInst().m_strRoomId;
		RefreshUserList();
		ClearChat();
	}

	void Update(){
				
		// Escape acts like the back button only while that button's collider is enabled, and it
		// closes an open OK panel instead of leaving.
		if(Input.GetKeyDown(KeyCode.Escape))
			if(GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled == true)
			{
				if(m_pOkPanel.activeSelf) OnOkPanelOkBtn();
				else OnBack();
			}

		MatchServer.GetInst().Update();

		// Single games never show the disconnect notice.
		if(MatchServer.GetInst().m_isDisconnected && !m_isDisCheck && !PlayerManager.GetInst().SingleGame)
		{
			m_isDisCheck = true;
			StartCoroutine(CheckDisconnected());
		}
			
		// The keyboard is checked each frame until it is done; clearing the reference keeps the
		// same text from being sent again.
		if(m_pChatKeyboard != null && m_pChatKeyboard.done){
			SendChat(m_pChatKeyboard.text);
			m_pChatKeyboard = null;
		}
		
		if(m_isStarted)
		{
			m_fCountTimer += Time.deltaTime;
			// The timer is reset to zero rather than reduced by one second, so each tick takes
			// slightly over a second; a count of 5 starts the game on the fifth tick.
			if(m_fCountTimer > 1.0f)
			{
				m_fCountTimer = 0.0f;
				--m_iStartCount;
				m_iStartCount = Mathf.Max(0, m_iStartCount);

				if(UserManager.GetInst().GetUserCount() == Globals.MAX_ROOM_USER)
					SetNoticeText(LanguageManager.GetInst().GetText("ROOM_STARTING", m_iStartCount.ToString()));
				else SetNoticeText(LanguageManager.GetInst().GetText("WAITINGPLAYERS", m_iStartCount.ToString()));

				// RealStart runs only once because m_isStarted is cleared in the same tick.
				if(m_iStartCount == 0)
						{
						RealStart();
						m_isStarted = false;
						}
			}
		}

		
		
	}

	/// <summary>
	/// Broadcasts {"api":"bc","ref":{"chat":msg}} and adds the line to the local log under the
	/// local user.
	/// </summary>
	void SendChat(string strMsg){
		//Send JSON
		JsonObjectCollection pJson = new JsonObjectCollection();
		pJson.Add(new JsonStringValue("api", "bc"));
		JsonObjectCollection pData = new JsonObjectCollection("ref");
		pData.Add (new JsonStringValue("chat", strMsg));
		pJson.Add(pData);

		MatchServer.GetInst().Send(pJson.ToString());

		//Update Chat(custom)
		UpdateChat(UserManager.GetInst().m_pMe, strMsg);
	}

	public void OpenChat(){
		//Get Input
		m_pChatKeyboard = TouchScreenKeyboard.Open(""); 
	}
	
	IEnumerator CheckDisconnected()
	{
		yield return new WaitForSeconds(1.0f);
		OpenOkPanel(LanguageManager.GetInst().GetText("DISCONNECTED"));
	}

	public void OpenOkPanel(string strText)
	{
		m_pOkPanel.SetActive(true);
		m_pOkPanel.transform.FindChild("Dialog").FindChild("noticeLabel").GetComponent<UILabel>().text = strText;
	}

	public void OnOkPanelOkBtn()
	{
		if(m_isDisCheck)
		{
			OnBack();
			return;
		}else m_pOkPanel.SetActive(false);
	}
	
	/// <summary>
	/// Disabling the back button's collider first stops a second press from exiting the room again.
	/// </summary>
	public void OnBack()
	{
		if(!m_isStarted){
			GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;
			MatchServer.GetInst().ExitRoom();
			AutoFade.LoadLevel("SLobby",0.3f,0.3f,Color.black);
		}
	}

	void SetNoticeText(string strText){
		// The notice label must be the loading panel's second child.
		m_pLoadingPanel.transform.GetChild(1).GetComponent<UILabel>().text = strText;
	}

	void RealStart(){
		OpenLoadingPanel();
		
		GameStart();
		
		string log_str = "StartGameF";
		Dictionary<string, object> log_dic = new Dictionary<string, object>()
		{ { "userCnt", UserManager.GetInst().GetUserCount() } };
		UnityEngine.Analytics.Analytics.CustomEvent(log_str, log_dic);
		
		PlayerManager.GetInst().LogGameUserCnt = UserManager.GetInst().GetUserCount();
		PlayerManager.GetInst().LogIsSingleGame = PlayerManager.GetInst().SingleGame;
	}

	/// <summary>
	/// Only the room master sends the start broadcast. A full room counts down from 3 and any other
	/// room counts down from 5.
	/// </summary>
	public void Play(){
		m_isStarted = true;
		if(UserManager.GetInst().IsRoomMaster())
		{	//Send Start Event
			MatchServer.GetInst().Send("{\"api\":\"bc\", \"ref\":{\"start\":1}}");
		}
		
		m_pLoadingPanel.SetActive(true);

		if(UserManager.GetInst().GetUserCount() == Globals.MAX_ROOM_USER)
		{
			m_iStartCount = 3;
			SetNoticeText(LanguageManager.GetInst().GetText("ROOM_STARTING", m_iStartCount.ToString()));
		}else{
			m_iStartCount = 5;
			SetNoticeText(LanguageManager.GetInst().GetText("WAITINGPLAYERS", m_iStartCount.ToString()));
		}
	
	}

	void GameStart(){
		//Set Map
		MatchServer.GetInst().m_strMapName = MapManager.GetInst().ChoiceMap(Globals.MAX_ROOM_USER);
		
		//Send Start Event
		MatchServer.GetInst().SendStartMsg();
	}

	void OpenLoadingPanel(){
		m_pLoadingPanel.SetActive(true);
		SetNoticeText("Loading..");
	}

	/// <summary>
	/// Expects userSrl and a data object; data with start equal to 1 starts a non-master's
	/// countdown, and data with chat adds a log line.
	/// </summary>
	public void RecvMsg(JsonObjectCollection pRef)
	{
		print (pRef.ToString());
		string strSrl = pRef["userSrl"].GetValue().ToString();
		User pUser = UserManager.GetInst().GetUser(strSrl);

		JsonObjectCollection pData = (JsonObjectCollection)pRef["data"];
		if(pData["start"] != null)
		{
			int iStart = int.Parse(pData["start"].GetValue().ToString());
			if(iStart==1 && !UserManager.GetInst().IsRoomMaster())
				Play();
		}
		else if(pData["chat"] != null)
		{
			//Chat
			string strChat = pData["chat"].GetValue().ToString();

			UpdateChat(pUser, strChat);
		}
	}

	void ClearChat(){
		//Grid
		for(int i = m_pChatGrid.GetChildList().Count-1; i >= 0 ; --i)
		{
			UILabel pLabel = m_pChatGrid.GetChild(i).GetComponent<UILabel>();
			pLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Moves each label's text and font up one row and writes the new line into the last row; rows
	/// A, B, C become B, C, new, so the oldest line is dropped.
	/// </summary>
	void UpdateChat(User pUser, string strMsg){
		//Data
		string strChat = pUser.m_strId + " : " + strMsg;

		//Grid
		for(int i = 0; i < m_pChatGrid.GetChildList().Count-1 ; ++i)
		{
			UILabel pLabel = m_pChatGrid.GetChild(i).GetComponent<UILabel>();
			UILabel pNextLabel = m_pChatGrid.GetChild(i+1).GetComponent<UILabel>();

			pLabel.bitmapFont = pNextLabel.bitmapFont;
			pLabel.text = pNextLabel.text;
		}

		UILabel pLastLabel = m_pChatGrid.GetChild(m_pChatGrid.GetChildList().Count - 1).GetComponent<UILabel>();
		pLastLabel.text = strChat;
		pLastLabel.bitmapFont = LanguageManager.GetInst().GetNguiFontDataByUser(pUser);
	}
	
	public void RefreshUserList(){
		//Master Check
		m_pPlayBtn.gameObject.SetActive(UserManager.GetInst().IsRoomMaster());

		//Slot Refresh
		for(int i=0; i<Globals.MAX_ROOM_USER; ++i)
		{
			//USER INFO Refresh
			User pUser = UserManager.GetInst().GetUser(i);
			char_charSlot pSlot = m_pGrid.GetChild(i).GetComponent<char_charSlot>();
			pSlot.RefreshInfo(pUser);
		}

		//Start Btn
		string strBtn = "lobby_start_btn";
		m_pPlayBtn.GetComponent<BoxCollider>().enabled = true;
		// A lone user gets the alternate button sprite and a disabled collider, so Play cannot be
		// pressed.
		if(UserManager.GetInst().GetUserCount() == 1)
		{
			strBtn = "lobby_startb_btn";
			m_pPlayBtn.GetComponent<BoxCollider>().enabled = false;
		}
		
		m_pPlayBtn.GetComponent<UIButton>().normalSprite = strBtn;
		m_pPlayBtn.transform.GetChild(0).GetComponent<UISprite>().spriteName = strBtn;

		// Any refresh during the countdown stops it and hides the loading panel; the count is set
		// again the next time Play runs.
		if(m_isStarted)
		{
			m_isStarted = false;
			m_pLoadingPanel.SetActive(false);
			m_fCountTimer = 0.0f;
		}
	}
}
