using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads skill_effect names first, then skills that refer to them by effect id.
/// </summary>
public class SkillManager {
    private static SkillManager m_pInst = null;
    public struct SkillData {
        public int m_iId;
        public string m_strName;
        public SkillData(int iId, string strName) {
            m_iId = iId;
            m_strName = strName;
        }
    }

    private Dictionary<int,SkillData> m_kSkillDataMap = null;
    private Dictionary<int, Skill> m_kSkillMap = null;

    public SkillManager() {

        m_kSkillDataMap = new Dictionary<int,SkillData>();
        m_kSkillMap = new Dictionary<int, Skill>();
        // Must run before LoadSkillCsv, which looks up each skill's name in m_kSkillDataMap.
        LoadSkillDataCsv();

        LoadSkillCsv();
    }

    public static SkillManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new SkillManager();

        return m_pInst;
    }

    private void LoadSkillCsv()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/skill");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string,int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if ( field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iId = int.Parse(field_val[dic["id"]]);
            // The effect id doubles as the Skill.SkillType value.
            int iType = int.Parse(field_val[dic["skillEffectCsvId"]]);
            float[] fValue = SubUtil.GetFloatArrayStr(field_val[dic["value"]]);
            float[] fAddValueByLevel = SubUtil.GetFloatArrayStr(field_val[dic["addValueByLevel"]]);
            int[] iShowValue = SubUtil.GetIntArrayStr(field_val[dic["showValue"]]);
            // A skillEffectCsvId absent from skill_effect throws KeyNotFoundException and aborts
            // construction.
            string strName = m_kSkillDataMap[iType].m_strName;

            // Indexer assignment, so a repeated skill id keeps the last row.
            m_kSkillMap[iId] = new Skill((Skill.SkillType)iType, strName, fValue, fAddValueByLevel, iShowValue);
        }
    }

    public Skill GetSkill(int iId)
    {
        // Throws KeyNotFoundException for an id not present in the skill csv.
        return m_kSkillMap[iId];
    }

    private void LoadSkillDataCsv()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/skill_effect");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iId = int.Parse(field_val[dic["id"]]);
            string strName = field_val[dic["name"]];

            m_kSkillDataMap[iId] = new SkillData(iId, strName);
        }
    }

    public SkillData GetSkillData(int iId)
    {
        return m_kSkillDataMap[iId];
    }
}
