using UnityEngine;
using System.Collections.Generic;

public class PetManager
{
    private static PetManager m_pInst;

    private Dictionary<string, Object> m_kPetResMap;
    private Dictionary<int, Pet> m_kPetInfoMap;

    public PetManager()
    {
        m_kPetResMap = new Dictionary<string, Object>();
        m_kPetInfoMap = new Dictionary<int, Pet>();

        LoadPetCsv();
    }

    public static PetManager GetInst()
    {
        if (null == m_pInst)
        {
            m_pInst = new PetManager();
        }

        return m_pInst;
    }

    void LoadPetCsv()
    {
        TextAsset textAsset = Resources.Load("Csv/pet") as TextAsset;
        string strText = textAsset.text;

        string[] lineList = strText.Split('\n');

        // Columns are found by header name, so column order in the file can change.
        Dictionary<string, int> fieldMap = SubUtil.SplitField(lineList[0]);
        for (int index = 1; index < lineList.Length; ++index)
        {
            string[] lineDatas = lineList[index].Split(';');
            // Skips blank rows and rows with an empty first field, such as the empty string after
            // a final newline.
            if (0 == lineDatas.Length || 0 == string.Compare(lineDatas[0], string.Empty))
            {
                continue;
            }

            // Rows split on '\n' keep a trailing '\r' from CRLF files, so strip it from the last
            // field before parsing.
            if (lineDatas[lineDatas.Length - 1].EndsWith('\r'))
            {
                lineDatas[lineDatas.Length - 1] = lineDatas[lineDatas.Length - 1].Substring(0, lineDatas[lineDatas.Length - 1].Length - 1);
            }

            int id = int.Parse(lineDatas[fieldMap["id"]]);
            string name = lineDatas[fieldMap["name"]];
            string resName = lineDatas[fieldMap["resName"]];
            int[] skillCsvIds = SubUtil.GetIntArrayStr(lineDatas[fieldMap["skillCsvIds"]]);
            int needLevel = int.Parse(lineDatas[fieldMap["needLevel"]]);
            int gold = int.Parse(lineDatas[fieldMap["gold"]]);
            int gem = int.Parse(lineDatas[fieldMap["gem"]]);
            string explain = lineDatas[fieldMap["explain"]];
            // Newlines in text are written as '@', since a real '\n' would end the row.
            explain = explain.Replace('@', '\n');

            Pet pet = new Pet(id, name, resName, ExpTable.GetInst().GetPetMaxLevel(id), needLevel, gold, gem, skillCsvIds, explain);
            // A repeated id overwrites the earlier row.
            m_kPetInfoMap[id] = pet;
        }
    }

    public Dictionary<int, Pet> GetPetMap()
    {
        return m_kPetInfoMap;
    }

    public Object GetPetObj(string name)
    {
        if (m_kPetResMap.ContainsKey(name) == false)
        {
            // The load result, null included, is cached, so the path is tried only once per name.
            m_kPetResMap[name] = Resources.Load("Maps/pet/" + name + "/" + name);
        }

        return m_kPetResMap[name];
    }

    public Pet GetPetInfo(int iId)
    {
        // Throws KeyNotFoundException for an id not in the csv.
        return m_kPetInfoMap[iId];
    }
}
