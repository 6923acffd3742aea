/*
 * Loads the item table from Resources/Csv/item into ReadyItem objects keyed by id, the first time
 * the shared instance is requested, and returns them by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReadyItemManager
{
    private static ReadyItemManager m_pInst = null;
    private Dictionary<int, ReadyItem> m_kReadyItemMap = null;

    /// <summary>
    /// The constructor is public, so creating an instance directly builds a second map and reads
    /// the asset again.
    /// </summary>
    public ReadyItemManager()
    {
        m_kReadyItemMap = new Dictionary<int, ReadyItem>();

        LoadItemCsv();
    }

    public static ReadyItemManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new ReadyItemManager();

        return m_pInst;
    }

    /// <summary>
    /// Header mapping, skipping of blank rows and '\r' trimming work as in the other CSV loaders.
    /// </summary>
    private void LoadItemCsv()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/item");
        string data = file.text;

        string[] split_str = data.Split('\n');
        Dictionary<string, int> dic = SubUtil.SplitField(split_str[0]);
        for (int i = 1; i < split_str.Length; i++) {
            string[] field_val = split_str[i].Split(';');
            if (field_val.Length == 0 || field_val[0].CompareTo(string.Empty) == 0)
                continue;

            if (field_val[field_val.Length - 1].EndsWith('\r'))
                field_val[field_val.Length - 1] = field_val[field_val.Length - 1].Substring(0, field_val[field_val.Length - 1].Length - 1);

            int iId = int.Parse(field_val[dic[@"id"]]);
            int iImgId = int.Parse(field_val[dic[@"imgId"]]);
            string strName = field_val[dic[@"name"]];
            string strExplain = field_val[dic[@"explain"]];
            int iGold = int.Parse(field_val[dic[@"gold"]]);
            bool isSell = (int.Parse(field_val[dic[@"isSell"]]) == 0? false : true);

            // The id is cast to its ReadyItem.ItemType. Indexer assignment lets a repeated id
            // replace the earlier row instead of throwing.
            m_kReadyItemMap[iId] = new ReadyItem((ReadyItem.ItemType)iId, iImgId, strName, strExplain, iGold);
        }
    }

    /// <summary>
    /// Id 0 returns null without a lookup; any other id not in the file throws
    /// KeyNotFoundException.
    /// </summary>
    public ReadyItem GetReadyItem(int iId)
    {
        if (iId == 0)
            return null;

        return m_kReadyItemMap[iId];
    }
}
