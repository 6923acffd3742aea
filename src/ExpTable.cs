/*
 * Loads level, rank and reward tables from semicolon-separated text assets under Resources/Csv
 * into in-memory maps when the shared instance is first requested, and answers lookups from them.
 * Each loader turns the header row into a name-to-column map, then parses every later non-empty
 * row and stores it by level, grade, pet id, rank or count. After construction the getters only
 * read those maps, and a missing key throws instead of returning a default. Grade badge ceilings
 * are filled in code rather than read from a file.
 */
using UnityEngine;
using System.Collections.Generic;

class ExpTable
{
    /// <summary>
    /// One player_level row: the experience ceiling of a level together with its bonus rank point
    /// rate, stored under the level key.
    /// </summary>
    public struct PlayerTable
    {
        public int m_iMaxExp;
        // 플레이어 레벨 증가에 따른 지급하는 랭크 포인트
        public float m_fBonusRPPer;
    }

    // Exp
    private Dictionary<int, PlayerTable> m_kPlayerExp;
    /// <summary>
    /// Keyed by (grade, level), where grade is the number SubUtil.Grade2Num returns for the grade
    /// column; the value is maxExp.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, int> m_kCharacterExp;
    /// <summary>
    /// Keyed by (grade, level) from equip_level; the value is upgradeGold.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, int> m_kEquipUpGold;
    /// <summary>
    /// Keyed by (petId, level) from pet_level; the value is upgradeGold.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, int> m_kPetUpGold;
    /// <summary>
    /// Number of pet_level rows seen for each pet id, counted during loading rather than taken from
    /// the level column.
    /// </summary>
    private Dictionary<int, int> m_kPetMaxLevelMap;
    /// <summary>
    /// Number of equip_level rows seen for each grade, counted the same way as the pet map.
    /// </summary>
    private Dictionary<int, int> m_kEquipMaxLevelMap;
    // 랭크에 따른 경험치
    private Dictionary<int, int> m_kGameExpMap;
    // 연승 수에 따른 보너스 포인트
    private Dictionary<int, int> m_kWinCountExpMap;
    // 몇 번 받았는지에 따른 시간 보상 시간
    private Dictionary<int, int> m_kTimeRewardTimeMap;

    /// <summary>
    /// Thirty ascending rank point ceilings; index i is grade i.
    /// </summary>
    private List<int> m_kGradeBadgeList;
    /// <summary>
    /// Every map is created before any loader runs. Each loader fills different maps, so their
    /// order does not matter. A missing asset, a malformed number or a duplicate key throws out of
    /// the constructor.
    /// </summary>
    public ExpTable()
    {
        m_kPlayerExp        = new Dictionary<int, PlayerTable>();
        m_kCharacterExp     = new Dictionary<KeyValuePair<int, int>, int>();
        m_kEquipUpGold      = new Dictionary<KeyValuePair<int, int>, int>();
        m_kPetUpGold        = new Dictionary<KeyValuePair<int, int>, int>();

        m_kPetMaxLevelMap   = new Dictionary<int, int>();
        m_kEquipMaxLevelMap = new Dictionary<int, int>();
        m_kGameExpMap       = new Dictionary<int, int>();
        m_kWinCountExpMap   = new Dictionary<int, int>();
        m_kTimeRewardTimeMap= new Dictionary<int, int>();

        m_kGradeBadgeList   = new List<int>();

        LoadRankExp();
        LoadTimeRewardTime();
        LoadWinCntRp();
        SetupGradeBadgeRange();
        LoadPlayerExp();
        LoadCharacterExp();
        LoadEquipUpGold();
        LoadPetUpGold();
    }

    private static ExpTable m_pInst = null;
    /// <summary>
    /// Builds the table on the first call, so all file reading happens then; later calls return the
    /// same object. If the constructor throws, m_pInst stays null and the next call tries again.
    /// </summary>
    public static ExpTable GetInst()
    {
        if (m_pInst == null)
            m_pInst = new ExpTable();

        return m_pInst;
    }

    void SetupGradeBadgeRange()
    {
        m_kGradeBadgeList.Add(5000);
        m_kGradeBadgeList.Add(15000);
        m_kGradeBadgeList.Add(30000);
        m_kGradeBadgeList.Add(50000);
        m_kGradeBadgeList.Add(75000);
        m_kGradeBadgeList.Add(111000);
        m_kGradeBadgeList.Add(153000);
        m_kGradeBadgeList.Add(201000);
        m_kGradeBadgeList.Add(255000);
        m_kGradeBadgeList.Add(315000);

        m_kGradeBadgeList.Add(392000);
        m_kGradeBadgeList.Add(476000);
        m_kGradeBadgeList.Add(567000);
        m_kGradeBadgeList.Add(665000);
        m_kGradeBadgeList.Add(770000);
        m_kGradeBadgeList.Add(898000);
        m_kGradeBadgeList.Add(1034000);
        m_kGradeBadgeList.Add(1178000);
        m_kGradeBadgeList.Add(1330000);
        m_kGradeBadgeList.Add(1490000);

        m_kGradeBadgeList.Add(1679000);
        m_kGradeBadgeList.Add(1877000);
        m_kGradeBadgeList.Add(2084000);
        m_kGradeBadgeList.Add(2300000);
        m_kGradeBadgeList.Add(2525000);
        m_kGradeBadgeList.Add(3435000);
        m_kGradeBadgeList.Add(3975000);
        m_kGradeBadgeList.Add(4535000);
        m_kGradeBadgeList.Add(5115000);
        m_kGradeBadgeList.Add(5715000);
    }

    /// <summary>
    /// Returns the index of the first ceiling that is at least iRankPoint: 5000 gives 0, 5001 gives
    /// 1, and 15000 gives 1. Zero or negative points give 0. Anything above 5715000 is clamped to
    /// 29, the last index.
    /// </summary>
    public int GetGradeByRankPoint(int iRankPoint)
    {
        for (int i = 0; i < m_kGradeBadgeList.Count; ++i) {
            if (iRankPoint <= m_kGradeBadgeList[i])
              return i;
        }

        return (m_kGradeBadgeList.Count - 1);
    }

    void LoadTimeRewardTime()
    {
        // Resources.Load returns null when the asset is absent, so the next line then throws.
        TextAsset file = (TextAsset)Resources.Load(@"Csv/time_reward_cnt");
        string data = file.text;

        string[] split_str = data.Split('\n');
        // Row 0 is the header. Fields below are looked up by column name through this map, so
        // column order in the file does not matter.
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            // Skips blank lines, including the empty piece after a trailing newline, and any row
            // whose first field is empty.
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            // A CRLF file leaves '\r' on the last field after splitting on '\n'; this trims it
            // from that field only.
            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iKey = int.Parse(field_val[dic["cnt"]]);
            int iValue = int.Parse(field_val[dic["refreshMinute"]]);
            // Add throws if a cnt value repeats.
            m_kTimeRewardTimeMap.Add(iKey, iValue);
        }
    }

    /// <summary>
    /// Uses the same row handling as LoadTimeRewardTime to map rank to rankPoint for
    /// GetRankRankPoint.
    /// </summary>
    void LoadRankExp()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/rank");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iKey = int.Parse(field_val[dic["rank"]]);
            int iValue = int.Parse(field_val[dic["rankPoint"]]);
            m_kGameExpMap.Add(iKey, iValue);
        }
    }

    /// <summary>
    /// Uses the same row handling to map a win streak count to bonusRankPointRate for
    /// GetWinCntBonus.
    /// </summary>
    void LoadWinCntRp()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/repeat_victory_cnt");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iKey = int.Parse(field_val[dic["cnt"]]);
            int iValue = int.Parse(field_val[dic["bonusRankPointRate"]]);
            m_kWinCountExpMap.Add(iKey, iValue);
        }
    }

    void LoadPlayerExp()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/player_level");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iKey = int.Parse(field_val[dic["level"]]);
            // bonusRankPointPer is parsed with the invariant culture, so '.' is the decimal
            // separator whatever the device locale.
            int iValue = int.Parse(field_val[dic["maxExp"]]);
            // Player 레벨업시 지급 하는 랭크 포인트 퍼센티지
            float fBPERP = float.Parse(field_val[dic["bonusRankPointPer"]], System.Globalization.CultureInfo.InvariantCulture);

            PlayerTable kPT;
            kPT = new PlayerTable();

            kPT.m_iMaxExp = iValue;
            kPT.m_fBonusRPPer = fBPERP;

            // Add throws if a level repeats. GetPlayerMaxLevel later treats the row count as the
            // top level.
            m_kPlayerExp.Add(iKey, kPT);
        }
    }

    void LoadCharacterExp()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/character_card_level");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            // The grade text becomes a number here, so callers of the grade getters must pass that
            // number, not the text.
            int iGrade = SubUtil.Grade2Num(field_val[dic["grade"]]);
            int iLevel = int.Parse(field_val[dic["level"]]);
            int iMaxExp = int.Parse(field_val[dic["maxExp"]]);
            KeyValuePair<int, int> key = new KeyValuePair<int, int>(iGrade, iLevel);
            m_kCharacterExp.Add(key, iMaxExp);
        }
    }

    void LoadEquipUpGold()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/equip_level");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iGrade = SubUtil.Grade2Num(field_val[dic["grade"]]);
            int iLevel = int.Parse(field_val[dic["level"]]);
            int iUpgradeGold = int.Parse(field_val[dic["upgradeGold"]]);

            // Counts rows per grade. With levels 1, 2, 3 listed once each, the count is 3 and
            // equals the top level. A gap in the levels makes the two differ.
            if ( m_kEquipMaxLevelMap.ContainsKey(iGrade) == true)
                m_kEquipMaxLevelMap[iGrade]++;
            else
                m_kEquipMaxLevelMap[iGrade] = 1;

            KeyValuePair<int, int> key = new KeyValuePair<int, int>(iGrade, iLevel);
            m_kEquipUpGold.Add(key, iUpgradeGold);
        }
    }

    void LoadPetUpGold()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/pet_level");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iPetId = int.Parse(field_val[dic["petId"]]);
            int iLevel = int.Parse(field_val[dic["level"]]);
            int iUpgradeGold = int.Parse(field_val[dic["upgradeGold"]]);

            // Same row counting as equipment, keyed by pet id.
            if (m_kPetMaxLevelMap.ContainsKey(iPetId) == true)
                m_kPetMaxLevelMap[iPetId]++;    // 최대 레벨 기록
            else
                m_kPetMaxLevelMap[iPetId] = 1;

            KeyValuePair<int, int> key = new KeyValuePair<int, int>(iPetId, iLevel);
            m_kPetUpGold.Add(key, iUpgradeGold);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a pet id with no rows; GetEquipMaxLevel behaves the same for
    /// an unknown grade.
    /// </summary>
    public int GetPetMaxLevel(int iPetId)
    {
        return m_kPetMaxLevelMap[iPetId];
    }

    public int GetEquipMaxLevel(int iGrade)
    {
        return m_kEquipMaxLevelMap[iGrade];
    }

    /// <summary>
    /// A freshly built pair finds the stored entry because KeyValuePair equality compares both the
    /// key and the value.
    /// </summary>
    public int GetCharLevelMaxExp(int iGrade, int iLevel)
    {
        return m_kCharacterExp[new KeyValuePair<int, int>(iGrade, iLevel)];
    }

    public int GetEquipUpgradeGold(int iGrade, int iLevel)
    {
        return m_kEquipUpGold[new KeyValuePair<int, int>(iGrade, iLevel)];
    }

    public int GetPetUpgradeGold(int iPetId, int iLevel)
    {
        return m_kPetUpGold[new KeyValuePair<int, int>(iPetId, iLevel)];
    }

    public int GetPlayerExp(int iLevel)
    {
        return m_kPlayerExp[iLevel].m_iMaxExp;
    }

    public float GetPlayerBonusRPPer(int iLevel)
    {
        return m_kPlayerExp[iLevel].m_fBonusRPPer;
    }

    /// <summary>
    /// Returns the number of player_level rows. This is the top level only when levels run 1..n
    /// without gaps: rows 1 to 50 give 50, and GetPlayerExp(50) is the last valid lookup.
    /// </summary>
    public int GetPlayerMaxLevel()
    {
        return m_kPlayerExp.Count;
    }

    public int GetRankRankPoint(int iRank)
    {
        return m_kGameExpMap[iRank];
    }

    public int GetWinCntBonus(int iWinRepeatCnt)
    {
        return m_kWinCountExpMap[iWinRepeatCnt];
    }

    /// <summary>
    /// Walks the map in its enumeration order and takes the first entry whose cnt is at least
    /// iRewardedCnt, multiplying its minutes by 60. With rows cnt 1, 3 and 5, a count of 2 picks
    /// cnt 3, and a refreshMinute of 5 gives 300. A count above every key returns 0.
    /// </summary>
    public int GetTimeRewardTime(int iRewardedCnt)
    {
        foreach(KeyValuePair<int, int> kIt in m_kTimeRewardTimeMap)
        {
            if (iRewardedCnt <= kIt.Key)
                return (kIt.Value * 60);
        }

        return (0);
    }
} // ExpTable
