/*
 * Serves item assets and picks random buffs for item boxes. The lazily created singleton loads the
 * buff UI prefab once and caches item prefabs by name on first request. Its constructor also fills
 * weighted buff tables, one per box kind. RandomGetItem chooses a table by box type and draws a
 * buff with probability proportional to its weight. A separate loader reads store entries from a
 * semicolon-separated CSV into a map keyed by item id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 랜덤아이템을 관리한다.
/// </summary>
public class ItemManager {
    private static ItemManager m_pInst;

    /// <summary>
    /// One store row: id, display name, price read from the gold column, and whether the item is on
    /// sale.
    /// </summary>
    private struct StoreItem {
        public int m_iId;
        public string m_strName;
        public int m_iPrice;
        public bool m_isSell;

        public StoreItem(int iId, string strName, int iPrice, bool isSell) {
            m_iId = iId;
            m_strName = strName;
            m_iPrice = iPrice;
            m_isSell = isSell;
        }
    }

    /// <summary>
    /// Cache of loaded item assets keyed by name; a name whose asset is missing keeps the null
    /// result that Resources.Load returned.
    /// </summary>
    private Dictionary<string, Object> m_kItemMap;
    private Dictionary<int, StoreItem> m_kStoreItemMap;
    private Object m_pBuffUI;
    /// <summary>
    /// A buff type with an integer weight; its chance is its weight divided by the sum of the
    /// weights in its table.
    /// </summary>
    private struct BuffItem {
        public Buff.BuffType m_eType;
        public int m_iProb;

        public BuffItem(Buff.BuffType eType, int iProb) {
            m_eType = eType;
            m_iProb = iProb;
        }
    }

    private List<BuffItem> m_kNBuffList = new List<BuffItem>();
    private List<BuffItem> m_kABuffList = new List<BuffItem>();
    private List<BuffItem> m_kCBuffList = new List<BuffItem>();

    /// <summary>
    /// 액션버프 아이템 리스트
    /// </summary>
    private List<BuffItem> m_kActionBuffList = new List<BuffItem>();

    public ItemManager() {
        m_kItemMap = new Dictionary<string, Object>();
        m_kStoreItemMap = new Dictionary<int, StoreItem>();
        // Loaded once here, so GetBuffUIObj hands out the same reference on every call.
        m_pBuffUI = Resources.Load("Maps/item/buff_ui");

        // 랜덤박스 초기화
        InitRandomItem();
    }

    public static ItemManager GetInst() {
        if(m_pInst == null) {
            m_pInst = new ItemManager();
        }
        return m_pInst;
    }

    public Object GetBuffUIObj() {
        return m_pBuffUI;
    }
	
	/// <summary>
	/// Gets the item object.
	/// </summary>
	/// <returns>The item object.</returns>
	/// <param name="name">Name.</param>
	public Object GetItemObj(string name) {
		// Only the first request for a name goes to Resources; later requests reuse the map entry.
		if(!m_kItemMap.ContainsKey(name)) {
			m_kItemMap[name] = Resources.Load("Maps/item/"+name);
		}
		return m_kItemMap[name];
	}

    /// <summary>
    /// 상점아이템 로드
    /// </summary>
    private void LoadStoreItemCsv() {
        TextAsset kCsv = (TextAsset)Resources.Load("Csv/item");

        string str = kCsv.text;
        string[] kStrLine = str.Split('\n');
        Dictionary<string, int> kFieldMap = SubUtil.SplitField(kStrLine[0]);

        for(int i = 1; i < kStrLine.Length; i++) {
            string[] kFieldStr = kStrLine[i].Split(';');

            // Blank lines are skipped, including the empty piece left after a trailing newline.
            if(kFieldStr.Length == 0 || kFieldStr[0].CompareTo(string.Empty) == 0) {
                continue;
            }
            // Windows line endings leave a '\r' on the last field after the split on '\n'; it is
            // removed so the last column parses.
            if(kFieldStr[kFieldStr.Length - 1].EndsWith('\r')) {
                kFieldStr[kFieldStr.Length - 1] = kFieldStr[kFieldStr.Length - 1].Substring(0, kFieldStr[kFieldStr.Length - 1].Length - 1);
            }

            int iId = int.Parse(kFieldStr[kFieldMap["id"]]);
            string strName = kFieldStr[kFieldMap["name"]];
            int iGold = int.Parse(kFieldStr[kFieldMap["gold"]]);
            // Any number other than 1 means the item is not on sale, and a non-numeric value
            // throws FormatException.
            bool isSell = int.Parse(kFieldStr[kFieldMap["isSell"]])==1?true:false;
            
            StoreItem kItem = new StoreItem(iId, strName, iGold, isSell);

            // A repeated id overwrites the earlier row instead of throwing.
            m_kStoreItemMap[iId] = kItem;
        }
    }

    /// <summary>
    /// 랜덤박스에서 나올 버프 아이템 리스트를 초기화한다.
    /// </summary>
    private void InitRandomItem() {
        // 액션버프 리스트 초기화
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.HPPlus_S, 3));
        // Action table weights sum to 31 (3 + 7 × 4), so HPPlus_S gets 3 chances in 31 and every
        // other entry gets 4.
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.SPPlus_S, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.NetAttack, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.Trap, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.Transparent, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.Acceleration, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.Scanner, 4));
        m_kActionBuffList.Add(new BuffItem(Buff.BuffType.Camouflage, 4));

        // 저주버프 리스트 초기화
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.ChangeNotMe, 7));
        // Curse table weights sum to 134, so the two weight-7 entries are drawn far less often
        // than the weight-20 ones.
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.HPMinusAll_S, 20));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.HPMinusAll_M, 7));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.SPMinusAll_S, 20));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.CtrlReverseAll_S, 20));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.ViewReverseAll_S, 20));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.SightDecreaseAll_S, 20));
        m_kCBuffList.Add(new BuffItem(Buff.BuffType.SpeedMinusAll_S, 20));

        // 일반버프 리스트 초기화
        m_kNBuffList.Add(new BuffItem(Buff.BuffType.HPPlus_S, 1));
        // The plain buff table holds two equal weights, so each entry is drawn about half the
        // time.
        m_kNBuffList.Add(new BuffItem(Buff.BuffType.SPPlus_S, 1));
    }

    /// <summary>
    /// 해당타입에서 랜덤으로 아이템 가져오기
    /// </summary>
    /// <param name="eBoxType"></param>
    /// <returns></returns>
    public Buff.BuffType RandomGetItem(ItemBox_obj.ItemBoxType eBoxType) {
        List<BuffItem> kBuffItemList = null;
        if (eBoxType == ItemBox_obj.ItemBoxType.Buff) {
            kBuffItemList = m_kNBuffList;
        }
        else if (eBoxType == ItemBox_obj.ItemBoxType.Curse) {
            kBuffItemList = m_kCBuffList;
        }
        else if (eBoxType == ItemBox_obj.ItemBoxType.Active) {
            kBuffItemList = m_kActionBuffList;
        }
        
        int iTotalProb = 0;
        foreach(BuffItem k in kBuffItemList) {
            iTotalProb += k.m_iProb;
        }

        // Draws a ticket starting at 1; the walk below subtracts weights until the ticket is used
        // up.
        int iProb = Chemi.Random.Range(1, iTotalProb);

        BuffItem pSelBuffItem = new BuffItem();
        foreach(BuffItem k in kBuffItemList) {
            pSelBuffItem = k;
            iProb -= k.m_iProb;
            // With the action table, a ticket of 3 gives 3 - 3 = 0 and picks HPPlus_S. A ticket of
            // 4 leaves 1 after that entry and reaches -3 on SPPlus_S, so SPPlus_S is picked. If
            // the loop ends without reaching zero, the last entry stays selected.
            if(iProb <= 0) break;
        }

        return pSelBuffItem.m_eType;
    }
}
