/*
 * Keeps one TCP connection to a match server and exchanges JSON messages, each framed as its
 * character count, a colon, then the text. Socket callbacks run off the main thread, decode
 * received UTF-8 bytes and append them to a shared string under a lock on this instance. Update,
 * called each frame on the main thread, takes at most one complete message from that string and
 * hands it to MsgProcess. MsgProcess dispatches on the "api" field and the current step (lobby,
 * ready, game), updating UserManager, scene components and the map. Connect comes first, and
 * OnConnected then starts receiving and flags a ping for the next Update.
 */
using UnityEngine;

using System.Text;
using System;
using System.Collections.Generic;

using LostPolygon.System.Net.Sockets;
using LostPolygon.System.Net;
using LostPolygon.System.Net.Utility;

using System.Net.Json;

public class MatchServer
{
    /// <summary>
    /// CloseSocket replaces this with a new socket, and OnReceived compares its callback's socket
    /// against this field to ignore reads from a replaced socket.
    /// </summary>
    private Socket m_kSocket 				= null;
	private IPEndPoint m_kIpEndPoint		= null;
	/// <summary>
	/// One 20480-byte buffer is reused for every BeginReceive, and only the first iRecvSize bytes
	/// of each read are decoded.
	/// </summary>
	private byte[] m_pRecvData				= null;
	/// <summary>
	/// A single Decoder is kept across reads so that a multi-byte UTF-8 character split between two
	/// reads is completed on the next read; ExitRoom resets it.
	/// </summary>
	private Decoder m_kDecoder				= Encoding.UTF8.GetDecoder();
	/// <summary>
	/// Decoded text not yet consumed, possibly ending in a partial frame; the receive thread
	/// appends and Update removes, both inside Monitor on this instance.
	/// </summary>
	private string m_strRecvMsg				= string.Empty;
	
	/// <summary>
	/// Update sends heartbeats only when the step is greater than STEP_LOBBY, so these values must
	/// keep their order.
	/// </summary>
	public const 	int		STEP_LOBBY	    = 1;
	public const 	int		STEP_READY	    = 3;
	public const 	int		STEP_GAME	    = 4;
	
	private			int		m_iStep			= STEP_LOBBY;
	private			string	m_strIP			= null;
	private			int		m_iPort			= 0;
	
	
	private game_sceneMaker m_pGameScene;
	
	public string 			m_strMapName;
	public string 			m_strRewardId;
	public bool 			m_isDisconnected;
	
	/// <summary>
	/// While set, each "res:ping" reply adds its round trip to m_iPing, and m_iPingCheckCount
	/// counts the replies still needed.
	/// </summary>
	public bool				m_isPingCheck;
	public int				m_iPingCheckCount;
	public string			m_strRoomId;
	private int				m_iPing	= 0;
	private float			m_fPingTimer;
	private bool			m_isPingSendEnable;
	private bool			m_isOnConnectionFail;
	/// <summary>
	/// Send resets this to 3 seconds and Update counts it down, so a heartbeat goes out once about
	/// 3 seconds pass without any send.
	/// </summary>
	private float			m_fHeartBeatTime = 0;
	public float			m_fGamePlayTime = 0;
	
	/// <summary>
	/// Starts disconnected, so Send drops messages until OnConnected succeeds.
	/// </summary>
	public MatchServer()
	{	
		m_isDisconnected= true;
		m_kSocket 		= new LostPolygon.System.Net.Sockets.Socket( LostPolygon.System.Net.Sockets.AddressFamily.InterNetwork, 
									LostPolygon.System.Net.Sockets.SocketType.Stream, LostPolygon.System.Net.Sockets.ProtocolType.Tcp );
		m_pRecvData		= new byte[20480];
		m_iStep 		= STEP_LOBBY;
		m_iPingCheckCount = Globals.PING_CHECK_COUNT;
	}
	
    private static MatchServer m_pInst = null;
    public static MatchServer GetInst(){
        if( m_pInst == null ) {
            m_pInst = new MatchServer();
        }
        return m_pInst;
    }
	
	public int GetStep()
	{
		return m_iStep;
	}
	
	/// <summary>
	/// IPAddress.Parse accepts only a literal address, not a host name. BeginConnect returns at
	/// once, and the result arrives in OnConnected on another thread.
	/// </summary>
	public void Connect(string ip, int port){
		
	    m_kIpEndPoint = new IPEndPoint( IPAddress.Parse( ip ), port );
		m_kSocket.BeginConnect( m_kIpEndPoint, new AsyncCallback( OnConnected ), m_kSocket );
	}
	
	public void OnDestroy()
	{
		if( m_kSocket != null ) {
			m_kSocket.Close();
		}
	}
	
    /// <summary>
    /// A closed socket cannot connect again, so a fresh one is made for the next Connect. A pending
    /// receive on the old socket still reaches OnReceived, which ignores it because it no longer
    /// matches m_kSocket.
    /// </summary>
    public void CloseSocket()
    {
        m_kSocket.Close();
        m_kSocket = new LostPolygon.System.Net.Sockets.Socket( LostPolygon.System.Net.Sockets.AddressFamily.InterNetwork, 
		                            LostPolygon.System.Net.Sockets.SocketType.Stream, LostPolygon.System.Net.Sockets.ProtocolType.Tcp );	
	}
	
	/// <summary>
	/// Clearing the text and the decoder keeps a partial frame from the old connection from being
	/// read as the start of the next connection's first message.
	/// </summary>
	public void ExitRoom()
	{
		CloseSocket();
		m_isDisconnected = true;
		m_strRecvMsg = string.Empty;
		m_kDecoder.Reset();
		m_iStep = STEP_LOBBY;
	}
	
	/// <summary>
	/// Unity calls such as GameObject.Find and Time are made here, so flags set by socket callbacks
	/// (connection failure, first ping) are acted on in this method.
	/// </summary>
	public void Update()
	{
		if( m_isOnConnectionFail )
		{ 
		    slobby_sceneMaker pLobby = GameObject.Find("/SceneMaker").GetComponent<slobby_sceneMaker>();
		    // If the lobby component is missing, the flag stays set and the call is retried next
		    // frame.
		    if( pLobby != null )
			{
				pLobby.ConnectionFail();
				m_isOnConnectionFail = false;
			}
		}
		
		if( m_isPingSendEnable )
		{
			m_isPingSendEnable = false;
			SendPingPacket();
		}
		
		m_fHeartBeatTime -= Time.deltaTime;
		// Outside the lobby step, the heartbeat repeats every frame while the timer is negative,
		// and the Send inside it resets the timer.
		if( m_fHeartBeatTime < 0 && m_iStep > STEP_LOBBY )
		{
			Send ("{\"api\":\"heartbeat\"}");
		}
		
		float startTime = Time.realtimeSinceStartup;
		System.Threading.Monitor.Enter(this);
		float interval = Time.realtimeSinceStartup - startTime;
		
		// Example: a buffer of 5:abcde3:xy gives offset 1, size 5, and a length of 11, which is at
		// least 1+5+1, so abcde is handled. 3:xy then stays until it reaches 6 characters. Only
		// one message is taken per call.
		if( m_strRecvMsg.Length > 0 )
		{
			int offset = m_strRecvMsg.IndexOf( ":" );
			if( offset > -1 )
			{
				string sizeStr = m_strRecvMsg.Substring(0, offset);
				int recvMsgSize;
				try { recvMsgSize = int.Parse( sizeStr ); }
				catch { System.Threading.Monitor.Exit(this); throw; }
								
				if( m_strRecvMsg.Length >= sizeStr.Length + recvMsgSize + 1 )
				{
					string recv = m_strRecvMsg.Substring( sizeStr.Length + 1, recvMsgSize );
					m_strRecvMsg = m_strRecvMsg.Substring( recvMsgSize+sizeStr.Length+1 );
					
					// The lock is released before processing so the receive thread can keep
					// appending while scene code runs.
					System.Threading.Monitor.Exit(this);
					
					MsgProcess( recv );
				}
				else
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			else
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		else
		{
			System.Threading.Monitor.Exit(this);
		}
	}
	
	public void GoToReadyRoom()
	{
		AutoFade.LoadLevel("Ready", 0.3f, 0.3f, Color.black);
		m_iStep = STEP_READY;
	}
	
	/// <summary>
	/// Branches are tested in order and the first match wins. The step-based branches below see
	/// only api values not matched above. A parse error or a missing "api" key throws back into
	/// Update.
	/// </summary>
	public void MsgProcess(string jsonData)
	{
		JsonTextParser parser = new JsonTextParser();
        JsonObjectCollection root = (JsonObjectCollection)( parser.Parse( jsonData ));
		
		bool bRefresh = false;
		// Example with three checks: replies at 40, 50 and 60 ms sum to 150, and dividing by 3
		// sends 50 as pingSec. Time.time is fixed within a frame, so the gap is measured in whole
		// frames.
		if( root["api"].GetValue().ToString() == "res:ping" && m_isPingCheck )
		{
			float fGap = (Time.time - m_fPingTimer) * 1000.0f;
			m_iPing += (int)fGap;

			--m_iPingCheckCount;
			if( m_iPingCheckCount <= 0 )
			{
				m_isPingCheck = false;
				m_iPingCheckCount = Globals.PING_CHECK_COUNT;
				m_iPing /= Globals.PING_CHECK_COUNT;
				MonoBehaviour.print("Ping : " + m_iPing);
				// SendMyInfo runs before m_iPing is zeroed so that it sends the average.
				SendMyInfo();
				m_iPing = 0;
			}
			else 
			{
				SendPingPacket();
			}
		}
		else if( root["api"].GetValue().ToString() == "res:match" && m_iStep == STEP_LOBBY )
		{
			slobby_sceneMaker pLobby = GameObject.Find("/SceneMaker").GetComponent<slobby_sceneMaker>();
			
            JsonObjectCollection jsonData_ = (JsonObjectCollection)root["ref"];
			JsonObjectCollection fail = (JsonObjectCollection)jsonData_["fail"];
			if( fail != null ) {
				
				int iType = int.Parse(fail["type"].GetValue().ToString());
				if( iType == 206 && pLobby != null )
				{
					pLobby.FullRoomError();
				}
				return;
			}
			else {
				
				UserManager.GetInst().RefreshUserList( jsonData );
				if( !Tutorial.GetInst().IsEnable() ) {
			    	if( pLobby != null ) 
					{
				    	pLobby.Connected();
						m_iStep = STEP_READY;
			    	}
				}
				else {
					m_iStep = STEP_READY;
				}
			}
		}
		else if( root["api"].GetValue().ToString() == "evt:match" )
		{
		    UserManager.GetInst().OtherUserJoin(jsonData);	
			bRefresh = true;
		}
		else if( root["api"].GetValue().ToString() == "evt:ready" )
		{
		    UserManager.GetInst().UserReadyUpdate(jsonData);
			bRefresh = true;
		}
		else if( root["api"].GetValue().ToString() == "evt:out" )
		{
		    UserManager.GetInst().UserOut(jsonData);
			bRefresh = true;
		}
		else if( root["api"].GetValue().ToString() == "res:ready" )
		{
			// Matching "res:ready" here keeps it away from the step-based branches below.
			;
		}
		else if( root["api"].GetValue().ToString() == "evt:bc" && m_iStep == STEP_READY )
		{
			JsonObjectCollection root2 = (JsonObjectCollection)root["ref"];
		    ready_sceneMaker pReady = GameObject.Find("/SceneMaker").GetComponent<ready_sceneMaker>();
			if( pReady != null ) {
		    	pReady.RecvMsg( root2 );
			}
		}
		else if( root["api"].GetValue().ToString() == "evt:chat" )
		{
			JsonObjectCollection jsonData_ = (JsonObjectCollection)root["ref"];
			
			string strUserId	= jsonData_["userId"].GetValue().ToString();
			int iType 			= int.Parse(jsonData_["type"].GetValue().ToString());
			
			MonoBehaviour.print (jsonData);
			if( iType == 1 ) {
			}
			else if( iType == 2 ) {
				int iRef = int.Parse(jsonData_["ref"].GetValue().ToString());
			}
		}
		else if( m_iStep == STEP_READY )
		{
			// "ref" holds one object per user, keyed by user id. Each user's share is stored on
			// that User. The share containing "master" supplies the map name, the user order and
			// the seed. AddBot runs before the order is applied so that, outside the tutorial, the
			// list holds MAX_ROOM_USER users for the sequence indices.
			if( root["api"].GetValue().ToString() == "evt:start" )
			{
				int iSeed = 0;
				string strRoomMasterMapName = string.Empty;
				UserManager.GetInst().ResetData();
				
			    JsonObjectCollection jsonUsers = (JsonObjectCollection)root["ref"];
				foreach( JsonObject pUser in jsonUsers )
				{
					JsonObjectCollection jsonUser = (JsonObjectCollection)pUser;

					if( jsonUser["share"].GetValue() != null ) {
						JsonObjectCollection jsonUserShare = (JsonObjectCollection)jsonUser["share"];
						UserManager.GetInst().GetUser(jsonUser.Name).SetUserShare(jsonUserShare);
					
						JsonObjectCollection jsonMasterShare = ((JsonObjectCollection)jsonUserShare["master"]);
						if( jsonMasterShare != null ) {
							strRoomMasterMapName 		= jsonMasterShare["mapName"].GetValue().ToString();
							JsonArrayCollection jsonUserSequence 	= (JsonArrayCollection)jsonMasterShare["userSequence"];
							iSeed				= int.Parse(jsonMasterShare["seed"].GetValue().ToString());
							
							if( !Tutorial.GetInst().IsEnable() ) {
								AddBot(iSeed);
							}

							for( int i=0; i<jsonUserSequence.Count; ++i ) {
								int iSequence = int.Parse(jsonUserSequence[i].GetValue().ToString());			
								UserManager.GetInst().GetUser(i).m_iSequence = iSequence;
							}

							// The seed is set before LoadMap so that map loading sees the seed
							// shared in the start message.
							MapManager.GetInst().SetRandomSeed(iSeed);
					        MapManager.GetInst().LoadMap(strRoomMasterMapName);							
							MapManager.GetInst().SetTagger(null);
						}
					}
				}
				
				// 씬 전환 및 게임 시작
				AutoFade.LoadLevel("Game", 0.3f, 0.3f, Color.black);
				// Later messages are routed to the game-step branch.
				m_iStep = STEP_GAME;
			}
		}
		else if( m_iStep == STEP_GAME )
		{
			if( root["api"].GetValue().ToString() == "evt:sync" )
			{
				// The scene is looked up once and cached. The Unity truth test below is false for
				// a destroyed component.
				if( m_pGameScene == null ) {
					m_pGameScene = GameObject.Find("/SceneMaker").GetComponent<game_sceneMaker>();
				}
				
				if( m_pGameScene ) {
					m_pGameScene.MsgProcess(((JsonObjectCollection)root["ref"]));
				}
			}
			else if( root["api"].GetValue().ToString() == "res:end" )
			{
				//game end 서버에 전송하기
				MonoBehaviour.print(jsonData);
				JsonObjectCollection root_ = (JsonObjectCollection)root["ref"];
				JsonObjectCollection jsonData_ = (JsonObjectCollection)root_["data"];
				
				// The reward id is stored on the instance before RequestWebGameEnd is called.
				m_strRewardId 	= jsonData_["rewardSrl"].GetValue().ToString();
				m_pGameScene.RequestWebGameEnd();
			}
		}
		
		// Join, ready and leave events redraw the list only in the ready step. In the lobby they
		// update UserManager alone.
		if( bRefresh && m_iStep == STEP_READY ) {
			GameObject pSceneMaker = GameObject.Find("/SceneMaker");
			if( pSceneMaker ) {
		    	ready_sceneMaker pReadyScene = pSceneMaker.GetComponent<ready_sceneMaker>();
				if( pReadyScene ) {
					pReadyScene.RefreshUserList();
				}
			}
		}
	}
	
	/// <summary>
	/// Seeds SubUtil and CharManager with the start message's seed, then fills empty seats with
	/// bots. For example, with 6 seats and 2 users, com1 to com4 are made. Each bot goes through
	/// OtherUserJoin as a join message, then is marked ready and computer-controlled. The grade
	/// ranges from 0 to 9.
	/// </summary>
	void AddBot(int iSeed)
	{
		SubUtil.SetRandomSeed(iSeed);
		CharManager.GetInst().SetRandomSeed(iSeed);

		int iComCount = Globals.MAX_ROOM_USER - UserManager.GetInst().GetUserCount();
		
		for( int i=1; i<=iComCount; ++i )
		{
			string strUniqueId 	= SubUtil.GenerateRandomNick();
			int iCharId 		= CharManager.GetInst().PickRandomCharId();
			int iGrade 			= SubUtil.m_pRandom.Next( 0, 10 );
			string strNation 	= SubUtil.GetRandomCountry();
		
			string strData = "{\"api\":\"evt:match\",\"ref\":{\"srl\":\"com"+i+"\",\"brief\":{\"_id\":\""+strUniqueId+"\",\"_level\":1,\"gradeBadge\":"+iGrade+",\"country\":\""+strNation+"\",\"charInfo\":{\"charId\":"+iCharId+",\"level\":1},\"equipList\":[]}}}";
			
			User pUser = UserManager.GetInst().OtherUserJoin( strData );
			pUser.m_isReady = true;
			pUser.m_isCom = true;
		}
	}
	
	private void SendPingPacket()
	{
		Send( "{\"api\":\"ping\"}" );
		// Time.time does not change within a frame, so taking it after Send gives the same value
		// as taking it before.
		m_fPingTimer = Time.time;
	}
	
	/// <summary>
	/// The prefix counts UTF-16 characters, not bytes, which matches Update comparing it against
	/// decoded string length. For example, {"api":"ping"} is sent as 14: followed by the text. The
	/// send is synchronous. Messages are dropped while disconnected, and any exception marks the
	/// connection down.
	/// </summary>
	public void Send( string strData )
	{
		try
		{
			if( !m_isDisconnected )
			{
				string strTmp = strData.Length.ToString() + ":" + strData;
				m_kSocket.Send( Encoding.UTF8.GetBytes(strTmp) );
				m_fHeartBeatTime = 3.0f;
			}
		}
		catch (Exception)
		{
			OnDisconnected();
		}
	}
	
	/// <summary>
	/// Builds the "match" request. It carries the ticket, the averaged ping, the room token when
	/// m_strRoomId is set, and a brief with id, level, grade from total score, country, character,
	/// the equipment in each slot up to the character's maximum, and a pet if one is chosen. Empty
	/// slots are skipped.
	/// </summary>
	public void SendMyInfo()
	{
		User pMe 				= UserManager.GetInst().m_pMe;
		CharacterOwn pCharOwn 	= PlayerManager.GetInst().GetCurCharacter();
		PetOwn pPetOwn 			= PlayerManager.GetInst().GetCurPet();
		
		// root
		JsonObjectCollection root = new JsonObjectCollection();
		JsonStringValue api 	= new JsonStringValue("api", "match");
		root.Add(api);
		
		// brief
		JsonObjectCollection jsonBrief 		= new JsonObjectCollection("brief");
		JsonStringValue jsonUniqueId 		= new JsonStringValue("_id", pMe.m_strId);
		jsonBrief.Add(jsonUniqueId);
		JsonNumericValue jsonLevel 			= new JsonNumericValue("_level", PlayerManager.GetInst().GetLevel());
		jsonBrief.Add(jsonLevel);
		JsonNumericValue jsonGrade 			= new JsonNumericValue("gradeBadge", ExpTable.GetInst().GetGradeByRankPoint(PlayerManager.GetInst().GetTotalScore()));
		jsonBrief.Add(jsonGrade);
		JsonStringValue jsonCountry			= new JsonStringValue("country", PlayerManager.GetInst().m_strNationCode);
		jsonBrief.Add(jsonCountry);
		
		// character
		JsonObjectCollection jsonCharInfo 	= new JsonObjectCollection("charInfo");
		JsonNumericValue jsonCharId 		= new JsonNumericValue("charId", pCharOwn.GetChar().GetId());
		jsonCharInfo.Add(jsonCharId);
		JsonNumericValue jsonCharLevel 		= new JsonNumericValue("level", pCharOwn.GetLevel());
		jsonCharInfo.Add(jsonCharLevel);
		jsonBrief.Add(jsonCharInfo);
		// equipment
		JsonArrayCollection jsonEquipList 	= new JsonArrayCollection("equipList");
		
		for (int i=0; i<pCharOwn.GetChar().GetMaxSlot(); ++i )
		{
			EquipmentOwn pEquipOwn = PlayerManager.GetInst().GetEquiped(i);
			if( pEquipOwn != null ) {
				JsonObjectCollection jsonEquip 			= new JsonObjectCollection();
				JsonNumericValue jsonEquipId 			= new JsonNumericValue("equipId", pEquipOwn.GetEquip().GetId());
				jsonEquip.Add(jsonEquipId);
				JsonNumericValue jsonEquipLevel 		= new JsonNumericValue("level", pEquipOwn.GetLevel());
				jsonEquip.Add(jsonEquipLevel);	
				jsonEquipList.Add(jsonEquip);
			}
		}
		
		jsonBrief.Add(jsonEquipList);
		
		if( pPetOwn != null ) {
			JsonObjectCollection jsonPetInfo 	= new JsonObjectCollection("petInfo");
			JsonNumericValue jsonPetId 			= new JsonNumericValue("petId", pPetOwn.GetPet().GetId());
			jsonPetInfo.Add(jsonPetId);
			JsonNumericValue jsonPetLevel 		= new JsonNumericValue("level", pPetOwn.GetLevel());
			jsonPetInfo.Add(jsonPetLevel);	
			jsonBrief.Add(jsonPetInfo);
		}
		
		JsonObjectCollection jsonRef 		= new JsonObjectCollection("ref");
        JsonStringValue jsonTicket 			= new JsonStringValue("ticket", PlayerManager.GetInst().GetTicket());
        jsonRef.Add(jsonTicket);
        JsonNumericValue jsonPing 			= new JsonNumericValue("pingSec", m_iPing);
        jsonRef.Add(jsonPing);
		if( !string.IsNullOrEmpty( m_strRoomId ) ) {
			JsonStringValue jsonToken 			= new JsonStringValue("token", m_strRoomId);
        	jsonRef.Add(jsonToken);
		}
        jsonRef.Add(jsonBrief);
		
		root.Add(jsonRef);
		Send( root.ToString() );
	}
	
	/// <summary>
	/// Runs on a socket thread. EndReceive completes the read before the socket check, so reads on
	/// a replaced socket are finished and then dropped. A zero-byte read means the peer closed the
	/// connection. The next receive starts only after this read's bytes are decoded, so reusing the
	/// buffer is ordered.
	/// </summary>
	private void OnReceived( IAsyncResult ar )
	{
		try
		{
		    Socket pSocket 	= (Socket)ar.AsyncState;
			int iRecvSize 	= pSocket.EndReceive(ar);
			if( pSocket != m_kSocket ) return;
		
			if( iRecvSize > 0 ) {
			    System.Threading.Monitor.Enter(this);
				char[] pChars = new char[m_kDecoder.GetCharCount( m_pRecvData, 0, iRecvSize )];
				m_strRecvMsg += new string( pChars, 0, m_kDecoder.GetChars( m_pRecvData, 0, iRecvSize, pChars, 0 ) );
			    System.Threading.Monitor.Exit(this);
				
			    pSocket.BeginReceive( m_pRecvData, 0, m_pRecvData.Length, SocketFlags.None, new AsyncCallback( OnReceived ), pSocket );
			}	
			else {
				OnDisconnected();
			}
		}
		catch {
			// Only failures on the current socket mark the connection down, so closing an old
			// socket does not affect a new connection.
			if( ar.AsyncState == m_kSocket ) OnDisconnected();
		}
	}
	
	/// <summary>
	/// Only sets the flag, without closing the socket. It can run on a socket thread.
	/// </summary>
	public void OnDisconnected()
	{
		MonoBehaviour.print("Disconnected");
		m_isDisconnected = true;
	}
	
	/// <summary>
	/// Type 1 sends the text as "ref" and type 2 sends iRefId. Other types send only the type.
	/// </summary>
	public void SendChatMsg(int iType, string strMsg, int iRefId)
	{
		JsonObjectCollection root = new JsonObjectCollection();
        JsonStringValue api = new JsonStringValue("api", "chat");
        root.Add( api );
        
        JsonObjectCollection jsonRef 	= new JsonObjectCollection("ref");
        JsonNumericValue type 			= new JsonNumericValue("type", iType);
        jsonRef.Add( type );
        
		if( iType == 1 ) {
        	JsonStringValue strRef = new JsonStringValue("ref", strMsg);
        	jsonRef.Add(strRef);
		}
		else if( iType == 2 ) {
			JsonNumericValue iRef = new JsonNumericValue("ref", iRefId);
			jsonRef.Add(iRef);
		}
		
		root.Add( jsonRef );
		Send( root.ToString() );
	}
	
	public void SendStartMsg()
	{
		JsonObjectCollection root = new JsonObjectCollection();
        JsonStringValue api = new JsonStringValue("api", "start");
        root.Add( api );
        
        JsonObjectCollection jsonRef 		= new JsonObjectCollection("ref");
        JsonObjectCollection jsonShare 		= new JsonObjectCollection("share");
		
		// Only the first user in the list adds the master block of map, order and seed. Every
		// client sends its selected items.
		if( UserManager.GetInst().IsRoomMaster() )
		{
			string strMapName 			= m_strMapName;
			int iUserCount 				= Globals.MAX_ROOM_USER;
        
			// 시작 옵션, 캐릭터 순번
			JsonObjectCollection jsonOption 					= new JsonObjectCollection("master");

			JsonStringValue jsonMapName 						= new JsonStringValue("mapName", strMapName);
			jsonOption.Add( jsonMapName );
			
			List<int> iUserIndexList = new List<int>();
			List<int> iSequenceList = new List<int>();
			
			for( int i=0; i<Globals.MAX_ROOM_USER; ++i ) {
				iUserIndexList.Add(i);
			}
		
			// 참가자 수만큼 셔플링
			System.Random pRandom = new System.Random();
			// Draws without replacement, which yields a permutation. For example, from [0,1,2,3],
			// index 2 takes 2 and leaves [0,1,3]. The seed ranges from 0 to 9999998.
			for( int i=0; i<iUserCount; ++i ) {
				int iIndex = pRandom.Next(iUserIndexList.Count);
				iSequenceList.Add(iUserIndexList[iIndex]);
				iUserIndexList.RemoveAt(iIndex);
			}
			
			// 셔플링 된 데이터를 기준으로 json array 작성
			JsonArrayCollection jsonUserSequence	= new JsonArrayCollection();
			for( int i=0; i < iUserCount; ++i ) {
				jsonUserSequence.Add( new JsonNumericValue(iSequenceList[i]) );
			}
			jsonOption.Add( new JsonArrayCollection("userSequence", jsonUserSequence) );
			
			// 게임 시드
			int iSeed = pRandom.Next(9999999);
			JsonNumericValue jsonSeed	= new JsonNumericValue("seed", iSeed);
			jsonOption.Add(jsonSeed);
			
			jsonShare.Add(jsonOption);
		}

		// 레디 화면에서 고른 아이템
		JsonArrayCollection jsonItems = new JsonArrayCollection("itemCsvIds");
		// Each selected ready_itemBtn in the scene is sent as its item type number.
		foreach (ready_itemBtn pItemBtn in GameObject.FindObjectsOfType<ready_itemBtn>())
			if (pItemBtn.IsSelected())
				jsonItems.Add(new JsonNumericValue((int)pItemBtn.m_eItemType));
		jsonShare.Add(jsonItems);
		
		jsonRef.Add( jsonShare );
		root.Add( jsonRef );
		Send( root.ToString() );
	}
	
	public void SendResultInfo(int iRank, int iRemainHp, float fPlayTime, int iAcquireSp, int iKillCnt)
	{
		JsonObjectCollection root 	= new JsonObjectCollection();
        JsonStringValue api 		= new JsonStringValue("api", "end");
        root.Add( api );
        
        JsonObjectCollection jsonRef 		= new JsonObjectCollection("ref");
        JsonNumericValue jsonRank 			= new JsonNumericValue("rank", iRank);
        JsonNumericValue jsonRemainHp 		= new JsonNumericValue("remainHp", iRemainHp);
        // The play time is truncated, so 12.9 seconds is sent as 12.
        JsonNumericValue jsonPlayTime 		= new JsonNumericValue("sec", (int)fPlayTime);
        JsonNumericValue jsonAcquireSp 		= new JsonNumericValue("acquireSp", iAcquireSp);
        JsonNumericValue jsonKillCnt 		= new JsonNumericValue("killCnt", iKillCnt);
        jsonRef.Add(jsonRank);
        jsonRef.Add(jsonRemainHp);
        jsonRef.Add(jsonPlayTime);
        jsonRef.Add(jsonAcquireSp);
        jsonRef.Add(jsonKillCnt);
        
		root.Add(jsonRef);

		MonoBehaviour.print("Send => " + root.ToString());
		Send( root.ToString() );
	}
	
	public void GoToLobby()
	{
		ExitRoom();
		AutoFade.LoadLevel("SLobby", 0.3f, 0.3f, Color.black);
	}
	
	/// <summary>
	/// Runs on a socket thread. Only SocketException is caught, and failure just sets a flag that
	/// Update reports on the main thread. On success the connection is marked up before receiving
	/// starts, and the first ping is left to the next Update.
	/// </summary>
	private void OnConnected( IAsyncResult ar )
	{
		Socket pSocket 	= (Socket)ar.AsyncState;
		try
		{
			pSocket.EndConnect( ar );	
		}
		catch (SocketException e)
		{
			MonoBehaviour.print("match connection error : " +e);
			m_isOnConnectionFail = true;
			return;
		}
		
		MonoBehaviour.print("match connected step" + m_iStep);
		m_isDisconnected = false;
		
		pSocket.BeginReceive( m_pRecvData, 0, m_pRecvData.Length, SocketFlags.None, new AsyncCallback( OnReceived ), pSocket );
		m_isPingSendEnable = true;	
	}
}
