/*
 * Maps gameplay counts and scores to achievement IDs and reports a matching achievement as
 * complete through Unity's Social API. A single lazily created instance fills the lookup maps in
 * its constructor. Callers pass a current count or score to a check method, which finds the ID and
 * hands it to CompleteQuest.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 퀘스트 Table
/// </summary>
class QuestTable
{
	private Dictionary<int, string> m_kQuestWinCntMap;				// int : 승리 횟수
	private Dictionary<int, string> m_kQuestCharCntMap;				// int : 캐릭터 구입 횟수
	private Dictionary<int, string> m_kQuestPickCntMap;				// int : 아이템 획득 횟수
	private Dictionary<int, string> m_kQuestBestScoreMap;			// int : 최대 점수
	private Dictionary<int, string> m_kQuestTotalScoreMap;			// int : 누적 점수

	public QuestTable()
	{
		m_kQuestWinCntMap = new Dictionary<int, string>();
		m_kQuestCharCntMap = new Dictionary<int, string>();
		m_kQuestPickCntMap = new Dictionary<int, string>();
		m_kQuestBestScoreMap = new Dictionary<int, string>();
		m_kQuestTotalScoreMap = new Dictionary<int, string>();

		// The maps must already exist here, since LoadQuestData adds entries to them directly.
		LoadQuestData();
	}

	#region Instance GetBIND
	static private QuestTable m_pInst = null;
	/// <summary>
	/// Builds the table on the first call, so the maps are filled once and every later call shares
	/// them.
	/// </summary>
	static public QuestTable GetInst()
	{
		if (m_pInst == null)
		{
			m_pInst = new QuestTable();
		}
		return m_pInst;
	}
	#endregion Instance GetBIND

	#region Quests

	void LoadQuestData()
	{
		m_kQuestWinCntMap.Add(1, "ACHIEVEMENT_ID_WIN_1");
		m_kQuestWinCntMap.Add(3, "ACHIEVEMENT_ID_WIN_3");
		m_kQuestWinCntMap.Add(10, "ACHIEVEMENT_ID_WIN_10");
		m_kQuestWinCntMap.Add(20, "ACHIEVEMENT_ID_WIN_20");
		m_kQuestWinCntMap.Add(40, "ACHIEVEMENT_ID_WIN_40");
		m_kQuestWinCntMap.Add(60, "ACHIEVEMENT_ID_WIN_60");
		m_kQuestWinCntMap.Add(80, "ACHIEVEMENT_ID_WIN_80");
		m_kQuestWinCntMap.Add(100, "ACHIEVEMENT_ID_WIN_100");

		m_kQuestCharCntMap.Add(10, "ACHIEVEMENT_ID_CHAR_10");

		m_kQuestPickCntMap.Add(30, "ACHIEVEMENT_ID_PICK_30");

		m_kQuestTotalScoreMap.Add(100000, "ACHIEVEMENT_ID_TOTAL_SCORE_100000");
	}

	/// <summary>
	/// Matches only an exact count: with keys 1, 3 and 10, three wins reports the WIN_3 ID, while
	/// four wins reports nothing.
	/// </summary>
	public void QuestCheckWinRepeatCnt(int iWinCnt)
	{
		if (m_kQuestWinCntMap.ContainsKey(iWinCnt))
		{
			string strQuestId = m_kQuestWinCntMap[iWinCnt];
			CompleteQuest(strQuestId);
		}
	}

	public void QuestCheckCharCnt(int iCharCnt)
	{
		if (m_kQuestCharCntMap.ContainsKey(iCharCnt))
		{
			string strQuestId = m_kQuestCharCntMap[iCharCnt];
			CompleteQuest(strQuestId);
		}
	}

	public void QuestCheckPickCnt(int iPickCnt)
	{
		if (m_kQuestPickCntMap.ContainsKey(iPickCnt))
		{
			string strQuestId = m_kQuestPickCntMap[iPickCnt];
			CompleteQuest(strQuestId);
		}
	}

	public void QuestCheckBestScore(int iScore)
	{
		foreach (KeyValuePair<int, string> pair in m_kQuestBestScoreMap)
		{
			if (iScore >= pair.Key)
			{
				CompleteQuest(m_kQuestBestScoreMap[pair.Key]);
				break;
			}
		}
	}

	/// <summary>
	/// Uses a threshold rather than an exact match: with the single 100000 key, a score of 120000
	/// reports the total-score ID and 99999 reports none. Every qualifying call reports again.
	/// </summary>
	public void QuestCheckTotalScore(int iScore)
	{
		foreach (KeyValuePair<int, string> pair in m_kQuestTotalScoreMap)
		{
			if (iScore >= pair.Key)
			{
				CompleteQuest(m_kQuestTotalScoreMap[pair.Key]);
				break;
			}
		}
	}

	/// <summary>
	/// Reports 100 percent progress only while the player is logged in; otherwise the ID is
	/// dropped, not queued.
	/// </summary>
	void CompleteQuest(string strQuestId)
	{
		if (PlayerManager.GetInst().IsChannelLogined)
		{
			Social.ReportProgress(strQuestId, 100.0, (bool success) => {
				// handle success or failure
				MonoBehaviour.print("Quest(" + strQuestId + ") : " + success);
			});
		}
	}

	#endregion Quests
} // end of class QuestTable
