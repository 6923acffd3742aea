/*
 * Reads the shop table from Resources/Csv/shop once, when the shared instance is first requested,
 * and turns every non-empty row into a Shop_BaseItem. Items are kept in file order in one list
 * that holds every category. GetShopItemData returns that list itself rather than a copy, so any
 * change a caller makes is seen by every later caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopManager {
    private static ShopManager m_pInst = null;
    /// <summary>
    /// One parsed shop row: what the purchase gives (goods type, count, referenced table id), what
    /// it costs (resource type and price), and its display text and image type.
    /// </summary>
    public class Shop_BaseItem {
        /// <summary>
        /// Set from the row's id column.
        /// </summary>
        public int m_iSlot;

        // category: 0 - 상점 메뉴, 1 - 재료구입 상점 메뉴, 2 - 아이템 배틀 전용 상점 메뉴
        public int m_iCategory;
        public string m_strName;                    // 아이템 이름, 하트, 젬
        public string m_strTitle;                        // 1 + 1, 9 + 1 ...
        public string m_strExplain;                        // 설명
        // 이미지 종류, 0 - 없음, 1 - 하트, 2 - 젬, 
        //              3 - 재료(방어구), 4 - 재료(무기), 5 - 재료(악세서리), 6 - 재료(특별), 
        //              7 - 물약, 8 - 아이템, 9 - 보따리, 10- 부스터, 11 - 소드, 12 - 쉴드  
        public int m_iImgType;

        public int m_iGoodType;    // 0 - 하트, 1 - 젬, 2 - 육포, 3 - 가죽, 4 - 철광석, 5 - 실버광석, 6 - 물약, 7 - 아이템
        /// <summary>
        /// Taken from the goodCnt column.
        /// </summary>
        public int m_iGoodCount;
        /// <summary>
        /// Taken from the goodRefId column.
        /// </summary>
        public int m_iRefId;        // 재료, 아이템 참조용 Csv Table ID
        public int m_iResType;        // 구입 재화 종류, 0 - 젬, 1 - 페리, 2 - 골드, 3 - 하트
        /// <summary>
        /// Taken from buyResourceCnt and stored as a float.
        /// </summary>
        public float m_fPrice;        // 구입 가격

        public Shop_BaseItem(int iId, int iCategory, string strName, string strTitle, string strExplain, int iImgType, 
                                int iGoodType, int iGoodCnt, int iRefId, int iResType, float fPrice)
        {
            this.m_iSlot = iId;
            this.m_iCategory    = iCategory;
            this.m_strName = strName;
            this.m_strTitle = strTitle;
            this.m_strExplain = strExplain;
            this.m_iImgType = iImgType;
            this.m_iGoodType = iGoodType;
            this.m_iGoodCount = iGoodCnt;
            this.m_iRefId = iRefId;
            this.m_iResType = iResType;
            this.m_fPrice = fPrice;
        }
    }

    private List<Shop_BaseItem> m_kItemList = null;

    public bool m_isNeedHeart = false;
    public bool m_isNeedGem = false;
    public bool m_isNeedGold = false;

    /// <summary>
    /// The constructor is public, so creating an instance directly builds a separate list and reads
    /// the asset again; GetInst reuses one instance.
    /// </summary>
    public ShopManager()
    {
        m_kItemList = new List<Shop_BaseItem>();

        LoadShopAllData();
    }

    public static ShopManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new ShopManager();

        return m_pInst;
    }

    /// <summary>
    /// The header row becomes a name-to-column map. Blank rows and rows with an empty first field
    /// are skipped, and a trailing '\r' is trimmed from the last field before parsing.
    /// </summary>
    void LoadShopAllData()
    {
        TextAsset file = (TextAsset)Resources.Load(@"Csv/shop");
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
            int iCategory = int.Parse(field_val[dic["category"]]);
            int iGoodType = int.Parse(field_val[dic["goodType"]]);
            int iRefTableId = int.Parse(field_val[dic["goodRefId"]]);
            int iGoodCnt = int.Parse(field_val[dic["goodCnt"]]);
            int iResType = int.Parse(field_val[dic["buyResourceType"]]);
            // The invariant culture makes '.' the decimal separator whatever the device locale. A
            // malformed price, or any bad integer above, throws and aborts the load.
            float fPrice = float.Parse(field_val[dic["buyResourceCnt"]], System.Globalization.CultureInfo.InvariantCulture);
            string strName = field_val[dic["name"]];
            string strTitle = field_val[dic["title"]];
            string strExplain = field_val[dic["explain"]];
            int iImgType = int.Parse(field_val[dic["imgType"]]);

            // Arguments follow the constructor's parameter order, not the order the columns were
            // read above.
            Shop_BaseItem shopItem = new Shop_BaseItem(iId, iCategory, strName, strTitle, strExplain, iImgType, 
                                                        iGoodType, iGoodCnt, iRefTableId, iResType, fPrice);
            // The list is not keyed, so a repeated id produces two separate entries.
            m_kItemList.Add(shopItem);
        }
    }

    /// <summary>
    /// Returns the internal list by reference.
    /// </summary>
    public List<Shop_BaseItem> GetShopItemData()
    {
        return m_kItemList;
    }
}
