using System;
using UnityEngine;

/// <summary>
/// 친구 리스트를 구성하는 Object
/// </summary>
public class Friend : IComparable<Friend> {
    private string 					m_strId;				// 유저ID
    private string 					m_strShowName;			// 이름
    private bool 					m_isAllowMsg;			// 선물 보내기	수신허용여부
    private int 					m_iScore;				// 유저 점수	(특정 월드에서의)
    private int 					m_iRank;				// 순위		(특정 월드에서의)
    private int 					m_iLevel;				// 유저 레벨	(특정 월드에서의)
    private bool 					m_isMe;					// 본인여부

    /// <summary>
    /// Every friend starts allowing messages and not marked as me. The rank stays 0 until SetRank
    /// is called, and 0 sorts ahead of any positive rank.
    /// </summary>
    public Friend(string strId, string strShowName, Int32 iScore, Int32 iLevel) {
        m_strId 		= strId;
        m_strShowName 	= strShowName;
        m_iScore		= iScore;
        m_iLevel		= iLevel;
        m_isMe 			= false;
        m_isAllowMsg	= true;
    }

    /// <summary> 리스트에서 본인 구분용. </summary>
    public void SetMe() {
        m_isMe			= true;
    }

    /// <summary> 순위를 리턴한다. </summary>
    public int GetRank() {
        return m_iRank;
    }

    public string GetShowName() {
        return m_strShowName;
    }

    public Int32 GetScore() {
        return m_iScore;
    }

    /// <summary> 리스트에서 본인 구분용. </summary>
    public bool IsMe() {
        return m_isMe;
    }

    /// <summary> 순위를 설정한다. </summary>
    public void SetRank(Int32 iRank) {
        m_iRank = iRank;
    }

    /// <summary> 랭킹 포인트를 설정한다. </summary>
    public void SetRankPoint(Int32 iRP) {
        // Overwrites the score given to the constructor.
        m_iScore = iRP;
    }

    /// <summary> 선물하기 수신 허용 여부를 리턴한다. </summary>
    public bool IsAllowMsg() {
        return m_isAllowMsg;
    }

    /// <summary>
    /// Sorts the entry marked as me first, then by ascending rank. Equal ranks compare equal.
    /// </summary>
    public int CompareTo(Friend y) {
        if(this == y) {
            return 0;
        }

        if(m_isMe || y.m_isMe) {
            if(m_isMe) {
                return -1;
            }
            else {
                return 1;
            }
        }

        if(GetRank() < y.GetRank()) {
            return -1;
        }
        else if(GetRank() > y.GetRank()) {
            return 1;
        }

        return 0;
    }
}

public class FriendSlotData : IReuseCellData {
    public Int32			m_Index;					// RadioStationScrollView 에서 구분자로 사용.
    public Friend			m_pFriend;	// 친구 데이터

    public Int32 Index {
        set {m_Index = value;}
        get {return m_Index;}
    }
}
