/*
 * Loads league definitions from the league CSV once, when the singleton is first requested, and
 * serves them by id. Each row becomes a LeagueData that holds the level, heart and ticket
 * requirements and the rank points awarded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 리그를 관리하는 메니저 클래스
/// </summary>
public class LeagueManager {
    private static LeagueManager m_pInst;
    private Dictionary<int, LeagueData> m_kLeagueMap;

    /// <summary>
    /// Returned by value from GetLeagueData, so editing a returned copy never changes the stored
    /// entry.
    /// </summary>
    public struct LeagueData {
        public int m_iId;
        public string m_strName;
        public int m_iNeedLevel;
        public int m_iNeedHeart;
        public bool m_isNeedTicket;
        public int m_iRewardRankPoint;

        public LeagueData(int iId, string strName, int iNeedLevel, int iNeedHeart, bool isNeedTicket, int iRewardRankPoint) {
            m_iId = iId;
            m_strName = strName;
            m_iNeedLevel = iNeedLevel;
            m_iNeedHeart = iNeedHeart;
            m_isNeedTicket = isNeedTicket;
            m_iRewardRankPoint = iRewardRankPoint;
        }
    }

    public LeagueManager() {
        m_kLeagueMap = new Dictionary<int, LeagueData>();
        LoadLeagueCsv();
    }

    public static LeagueManager GetInst() {
        if(m_pInst == null) {
            m_pInst = new LeagueManager();
        }
        return m_pInst;
    }

    private void LoadLeagueCsv() {
        TextAsset kCsv = (TextAsset)Resources.Load("Csv/league");

        string str = kCsv.text;
        string[] kStrLine = str.Split('\n');
        Dictionary<string, int> kFieldMap = SubUtil.SplitField(kStrLine[0]);

        // Rows use the same format as the other CSV loaders: semicolon-separated fields, blank
        // lines skipped and a trailing '\r' removed.
        for(int i = 1; i < kStrLine.Length; i++) {
            string[] kFieldStr = kStrLine[i].Split(';');

            if(kFieldStr.Length == 0 || kFieldStr[0].CompareTo(string.Empty) == 0) {
                continue;
            }
            if(kFieldStr[kFieldStr.Length - 1].EndsWith('\r')) {
                kFieldStr[kFieldStr.Length - 1] = kFieldStr[kFieldStr.Length - 1].Substring(0, kFieldStr[kFieldStr.Length - 1].Length - 1);
            }

            int iId = int.Parse(kFieldStr[kFieldMap["id"]]);
            string strName = kFieldStr[kFieldMap["name"]];
            int iNeedLevel = int.Parse(kFieldStr[kFieldMap["needLevel"]]);
            int iNeedHeart = int.Parse(kFieldStr[kFieldMap["needHeart"]]);
            // Only the value 1 requires a ticket; any other number means no ticket is needed.
            bool isNeedTicket = int.Parse(kFieldStr[kFieldMap["isNeedTicket"]])==1?true:false;
            int iRewardRankPoint = int.Parse(kFieldStr[kFieldMap["rewardRankPoint"]]);

            // A later row with the same id replaces the earlier one.
            m_kLeagueMap[iId] = new LeagueData(iId, strName, iNeedLevel, iNeedHeart, isNeedTicket, iRewardRankPoint);
        }
    }

    public LeagueData GetLeagueData(int iId) {
        // Throws KeyNotFoundException for an id that is not in the CSV.
        return m_kLeagueMap[iId];
    }
}
