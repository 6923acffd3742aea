/*
 * Holds the current user's own Friend entry and a list of other friends in a lazily created
 * singleton; nothing here removes, de-duplicates or loads entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendManager {
	static FriendManager m_pInst = null;
	
	List<Friend> m_kFriendList;
	Friend m_pMe;
	
	public FriendManager() {
		m_kFriendList = new List<Friend>();
	}
	public static FriendManager GetInst() {
		if ( m_pInst == null ) {
			m_pInst = new FriendManager();
		}
		return m_pInst;
	}
	
	public void AddFriend(Friend pFriend)
	{
		m_kFriendList.Add(pFriend);
	}
	
	public void SetMe(Friend pMe)
	{
		m_pMe = pMe;
	}
	
	public Friend GetMe()
	{
		return m_pMe;	
	}
	
	public List<Friend> GetFriendList()
	{
		return m_kFriendList;	
	}
}
