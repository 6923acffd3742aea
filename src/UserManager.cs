/*
 * Holds the room's users in join order in a list, and keyed by srl in a dictionary. AddUser and
 * RemoveUser keep the two in step. Users come from match messages that are passed in as raw JSON
 * text and parsed again here, and from bots built by MatchServer. The first list entry counts as
 * room master. Users who leave mid-game have their units queued so they can be taken out one by
 * one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class UserManager
{
	/// <summary>
	/// RefreshUserList reads this, so it must be set first. That method swaps it for the newly
	/// built User with the same srl.
	/// </summary>
	public User m_pMe;
	
	private List<User>		m_kUserList = new List<User>();
	private List<Unit>		m_kNetOutUserList = new List<Unit>();
	private Dictionary<string, User> m_pUserMap = new Dictionary<string, User>();
	
	public UserManager()
	{
		m_pMe = null;
	}
	
    public static UserManager m_pInst = null;
    public static UserManager GetInst(){
        if( m_pInst == null ) {
            m_pInst = new UserManager();
        }
        return m_pInst;
    }

	public int GetUserCount()
	{
		return m_kUserList.Count;
	}
	
	/// <summary>
	/// Searches the list in order and returns -1 when the id is not found.
	/// </summary>
	public int GetUserIndex(string strUserId)
	{
		for(int i = 0; i < m_kUserList.Count; ++i)
		{
			if( m_kUserList[i].m_strUniqueId == strUserId )
			{
				return i;
			}
		}
		return -1;
	}
	
	public void UserReadyUpdate(string jsonData)
	{
		//raw data parse 하여 userId 추출
		JsonTextParser parser = new JsonTextParser();
		JsonObjectCollection root = (JsonObjectCollection)((JsonObjectCollection)parser.Parse( jsonData ))["ref"];
		string strUserId = root["userId"].GetValue().ToString(); 
	}
	
	/// <summary>
	/// The user's key comes from ref.srl. Dictionary.Add in AddUser throws if that srl is already
	/// present.
	/// </summary>
	public User OtherUserJoin(string jsonData)
	{
		MonoBehaviour.print (jsonData);
		JsonTextParser parser = new JsonTextParser();
		JsonObjectCollection root = (JsonObjectCollection)((JsonObjectCollection)parser.Parse( jsonData ))["ref"];
		JsonObjectCollection jsonBrief = (JsonObjectCollection)root["brief"];
		
		User pUser 			= new User();
		pUser.m_strUniqueId = root["srl"].GetValue().ToString();
		pUser.m_isReady 	= false;
		pUser.SetBriefInfo(jsonBrief);
		
		AddUser(pUser);

		return pUser;
	}
	
	public void UserOut(string jsonData)
	{
		//raw data parse 하여 userId 추출
		JsonTextParser parser = new JsonTextParser();
		JsonObjectCollection root = (JsonObjectCollection)((JsonObjectCollection)parser.Parse( jsonData ))["ref"];
		string strOutUserSrl = root["outUserSrl"].GetValue().ToString();
		// An srl not in the dictionary makes the indexer throw KeyNotFoundException.
		RemoveUser(m_pUserMap[strOutUserSrl]);
	}
	
	public void ResetData()
	{
		// Bots keep their ready flag, and every other user must ready again.
		foreach( User pUser in m_kUserList )
		{
			if( !pUser.m_isCom ) {
				pUser.m_isReady = false;
			}
		}
	}
	
	/// <summary>
	/// Replaces every user, marking each one ready.
	/// </summary>
	public void RefreshUserList(string jsonData)
	{
		Clear();
		
		MonoBehaviour.print (jsonData);
		JsonTextParser parser = new JsonTextParser();
		JsonObjectCollection root = (JsonObjectCollection)((JsonObjectCollection)parser.Parse( jsonData ))["ref"];
		JsonObjectCollection jsonData_ = (JsonObjectCollection)root["data"];
		JsonArrayCollection jsonUsers = (JsonArrayCollection)jsonData_["users"];
	
		foreach( JsonObject pUserData in jsonUsers )
		{
			JsonObjectCollection jsonUser = (JsonObjectCollection)pUserData;
			JsonObjectCollection jsonBrief = (JsonObjectCollection)jsonUser["brief"];
		
			User pUser 			= new User();
			pUser.m_strUniqueId = jsonUser["srl"].GetValue().ToString();
			pUser.m_isReady 	= true;
			pUser.SetBriefInfo(jsonBrief);
			
			if( pUser.m_strUniqueId == m_pMe.m_strUniqueId ) {
				m_pMe = pUser;
			}
			
			AddUser(pUser);
		}
	}
	
	public User GetUser(int iIndex)
	{
		// Returns null past the end. A negative index passes the check, and the list throws.
		if( m_kUserList.Count > iIndex ) {
			return m_kUserList[iIndex];
		}
		return null;
	}
	
	public User GetUser(string strUniqueId)
	{
		return m_pUserMap[strUniqueId];
	}
	
	public void RemoveUser(User pUser)
	{
		// Units are queued only during the game step before game over, and pUser.m_pUnit must then
		// be set.
		if( MatchServer.GetInst().GetStep() == MatchServer.STEP_GAME 
			&& !pUser.m_pUnit.m_pGameScene.m_isGameOver ) {
			m_kNetOutUserList.Add( pUser.m_pUnit );
		}
		m_kUserList.Remove(pUser);
		m_pUserMap.Remove(pUser.m_strUniqueId);
	}
	
	/// <summary>
	/// Returns the earliest queued unit, or null when the queue is empty.
	/// </summary>
	public Unit GetOutedUser()
	{
		Unit pOutUnit = null;
		
		if( m_kNetOutUserList.Count > 0 ) {
			pOutUnit = m_kNetOutUserList[0];
			m_kNetOutUserList.RemoveAt(0);
		}
		
		return pOutUnit;
	}
	
	public void AddUser(User pUser)
	{
		m_kUserList.Add(pUser);
		m_pUserMap.Add(pUser.m_strUniqueId, pUser);
	}
	
	public void Clear()
	{
		m_kNetOutUserList.Clear();
		m_kUserList.Clear();
		m_pUserMap.Clear();
	}
	
	public bool IsRoomMaster()
	{
		// Compares references. This throws when the list is empty.
		return (m_kUserList[0] == m_pMe);
	}
}
