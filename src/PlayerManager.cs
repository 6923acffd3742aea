/*
 * Caches the signed-in player's profile, currencies, owned characters, pets, equipment and a scene
 * history in one lazily created instance, and refreshes that cache from the server's JSON replies.
 * Each Parse method parses the text and returns false early when SubUtil.FailCheckLog reports a
 * failure. Otherwise it reads the "data" object and overwrites or patches the cached fields.
 * ParseLoginData records the mounted character id, pet id and slot-to-equipment map, which
 * ParseCharacterData, ParsePetData and ParseEquipData later use to choose the current character,
 * the current pet and the equipped items. Gold shown to callers is the stored gold minus a
 * reducer, while reward gold is held in an adder until GoldAdderCalc folds it in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using System.Net.Json;

public class PlayerManager
{
	/// <summary>
	/// The single instance, created on the first GetInst call and reused after that.
	/// </summary>
	static private PlayerManager m_pInst = null;

	/// <summary>
	/// Session ticket, written by SetTicket or taken from the login reply.
	/// </summary>
	private string m_strTicket;
	
	/// <summary>
	/// Server "srl" value from login; it is also copied into the User built for UserManager.
	/// </summary>
	private string m_strId;
	private string m_strChannelId;
	private string m_strShowName;
	/// <summary>
	/// Only stored and returned through IsChannelLogined; nothing in this class sets it.
	/// </summary>
	private bool m_isChannelLogined = false;
	
	private int m_iLevel;
	private int m_iGold;
	private int m_iGem;
	private int m_iHeart;
	private int m_iExp;
	/// <summary>
	/// Cache of the last value GetExpMax looked up for the current level.
	/// </summary>
	private int m_iExpMax;
	private int m_iTotalScore;
	private int m_iBestScore;
	/// <summary>
	/// Equipment capacity read at login and returned by GetEquipMaxCount.
	/// </summary>
	private int m_iEquipMaxCount;

    /// <summary>
    /// Stored and read only by callers; nothing in this class writes it.
    /// </summary>
    public int LastRank { get; set; }
	public int LogLastRank;
	public bool LogIsSingleGame;
	public int LogGameUserCnt;
	public int LogSpCount = 0;
	
	private int m_iLoseCount;
	private int m_iWinCount;
	private int m_iWinRepeatCnt;
	private int m_iWinRepeatCntMax;
	public int m_iOldWinRepeatCnt;
    /// <summary>
    /// Character table id mounted at login; ParseCharacterData compares each parsed entry with it
    /// to pick the current character.
    /// </summary>
    private int m_iMountedCharCsvId;
	private int m_iTimeRewardCnt = 0;
	private int m_iTimeRewardTime = 0;
	private int m_iAdRewardTime = 0;
	/// <summary>
	/// Subtracted from m_iGold in GetGold, so every gold figure shown or checked here is net of it.
	/// </summary>
	private int m_iGoldReducer = 0;
	private int m_iCharPickCnt = 0;
	/// <summary>
	/// Gold change waiting to be applied; GoldAdderCalc adds it to m_iGold and resets it to zero.
	/// </summary>
	private int m_iGoldAdder = 0;
    
    private string m_strMountCardId;
    /// <summary>
    /// Unique id of the pet mounted at login; ParsePetData compares each parsed pet's "_id" with
    /// it.
    /// </summary>
    private string m_strMountPetId;

	//End game data
	private int m_iOldExp;
	private int m_iOldExpMax;
	private int m_iOldLevel;
	public string m_strNationCode = string.Empty;

	/// <summary>
	/// Scene history with the newest scene at index 0.
	/// </summary>
	private List<string> m_kPageStepList;
	private int m_iRewardExp;
	private int m_iKillCount;
	/// <summary>
	/// Special item from the last ParseShopBuySpecial; zero after ClearSpecialItem.
	/// </summary>
	private int m_iSpecialItemId = 0;

	private bool m_isSingleGame = false;
	private bool m_isNaming = false;
	private List<CharacterOwn> m_kCharList;
	private CharacterOwn m_pCurChar;
	private List<int> m_kEmoticonList;
	private List<EquipmentOwn> m_kEquipList;
	/// <summary>
	/// Owned pets keyed by the pet's table id, so at most one pet of each kind can be held.
	/// </summary>
	private Dictionary<int, PetOwn> m_kPetMap;
	private PetOwn m_pCurPet;

	/// <summary>
	/// Equipped items keyed by slot number, rebuilt from m_kMountEquipIdMap by ParseEquipData.
	/// </summary>
	private Dictionary<int, EquipmentOwn> m_kEquipedMap;

    private Dictionary<int, string> m_kMountEquipIdMap; // slotNo <--> unique_id
    /// <summary>
    /// Owned equipment keyed by the server's unique "_id"; it is kept in step with m_kEquipList.
    /// </summary>
    private Dictionary<string, EquipmentOwn> m_kEquipIdMap;
    /// <summary>
    /// The same PetOwn objects as m_kPetMap, keyed by unique id for replies that name a pet that
    /// way.
    /// </summary>
    private Dictionary<string, PetOwn> m_kPetIdMap;

    /// <summary>
    /// Character table ids unlocked by cleared quests, appended in ParseQuestData; the list can
    /// hold repeats.
    /// </summary>
    private List<int> m_kCharUnlockList;

	public PlayerManager()
	{
		// The return values are discarded, so these calls are made only for whatever the managers
		// do on first access, before any table lookup below.
		ExpTable.GetInst();
		ConstManager.GetInst();
        SubUtil.SetupCountryProb();
        m_kCharList = new List<CharacterOwn>();
        m_kEmoticonList = new List<int>();
        m_kEquipList = new List<EquipmentOwn>();
        m_kPetMap = new Dictionary<int, PetOwn>();
        m_kEquipedMap = new Dictionary<int, EquipmentOwn>();
        m_kMountEquipIdMap = new Dictionary<int, string>();
        m_kEquipIdMap = new Dictionary<string, EquipmentOwn>();
        m_kPetIdMap = new Dictionary<string, PetOwn>();
        m_kPageStepList = new List<string>();
        m_kCharUnlockList = new List<int>();

        // Starts empty so ParsePetData matches no pet until login supplies a mounted pet id.
        m_strMountPetId = String.Empty;

		// Test코드
        m_strShowName = "테스터";
	}

	static public PlayerManager GetInst()
	{
		// The instance is created on first use, so the constructor's table setup runs at that
		// moment.
		if (m_pInst == null)
		{
			m_pInst = new PlayerManager();
		}

		return m_pInst;
	}

	public void SetTicket(string strTicket)
	{
		m_strTicket = strTicket;
	}

	public string GetTicket() { return m_strTicket; }

	public string ChannelId
	{
		set { m_strChannelId = value; }
		get { return m_strChannelId; }
	}

	public bool IsChannelLogined
	{
		set { m_isChannelLogined = value; }
		get { return m_isChannelLogined; }
	}

	public void PushSceneStep(string strSceneName)
	{
		// Pushing the scene already on top is ignored, so a re-entered scene doesn't stack twice.
		if (m_kPageStepList.Count > 0 && m_kPageStepList[0] == strSceneName)
			return;
		m_kPageStepList.Insert(0, strSceneName);
	}

	public void ClearSceneStep()
	{
		m_kPageStepList.Clear();
	}

	public int WinRepeatCnt
	{
		set { m_iWinRepeatCnt = value; }
		get { return m_iWinRepeatCnt; }
	}

	public int WinRepeatCntMax
	{
		set { m_iWinRepeatCntMax = value; }
		get { return m_iWinRepeatCntMax; }
	}

	public string PopSceneStep()
	{
		// Fewer than two entries means there is no previous scene; an empty string is returned and
		// the list is left as it is.
		if (m_kPageStepList.Count > 1)
		{
			// The current scene and the previous one are both removed and the previous one is
			// returned. For example [C, B, A] returns B and leaves [A], so B is on the list again
			// only if it is pushed.
			string strScene = m_kPageStepList[1];
			m_kPageStepList.RemoveAt(0);
			m_kPageStepList.RemoveAt(0);
			return strScene;
		}
		else
			return string.Empty;
	}

	public int OldExp
	{
		set { m_iOldExp = value; }
		get { return m_iOldExp; }
	}

	public bool SingleGame
	{
		set { m_isSingleGame = value; }
		get { return m_isSingleGame; }
	}

	public int OldExpMax
	{
		set { m_iOldExpMax = value; }
		get { return m_iOldExpMax; }
	}

	public int OldLevel
	{
		set { m_iOldLevel = value; }
		get { return m_iOldLevel; }
	}	

	public int RewardExp
	{
		set { m_iRewardExp = value; }
		get { return m_iRewardExp; }
	}

	public string GetId() { return m_strId; }
    public string GetShowName() { return m_strShowName; }
	public int GetLevel() { return m_iLevel; }
	/// <summary>
	/// Net gold. For example m_iGold 1000 with a reducer of 150 gives 850.
	/// </summary>
	public int GetGold() { return m_iGold - m_iGoldReducer; }
	public int GetGem() { return m_iGem; }
	public int GetHeart() { return m_iHeart; }
	public int GetExp() { return m_iExp; }
	public int GetTotalScore() { return m_iTotalScore; }
	public int GetBestScore() { return m_iBestScore; }
	public void SetBestScore(int iScore) { m_iBestScore = iScore; }
	public int GetExpMax()
	{
		// Looked up on every call from ExpTable for the current level, so a level change takes
		// effect at once.
		m_iExpMax = ExpTable.GetInst().GetPlayerExp(m_iLevel);
		return m_iExpMax;
	}

    public List<int> CharUnlockList { get { return m_kCharUnlockList; } }
	
	public void SetCurCharacter(CharacterOwn pCo) { m_pCurChar = pCo; }
    public void SetCurPet(Pet pPet)
    {
        // A non-null pet must already be in m_kPetMap under its table id; otherwise the Dictionary
        // indexer throws KeyNotFoundException.
        if (pPet == null) m_pCurPet = null;
        else m_pCurPet = m_kPetMap[pPet.GetId()];
    }

	public EquipmentOwn GetEquiped(int iSlot)
	{
		// An empty slot returns null rather than throwing.
		if (m_kEquipedMap.ContainsKey(iSlot))
		{
			return m_kEquipedMap[iSlot];	
		}
		return null;
	}

	public void OffsetGold(int iGold) { m_iGold += iGold; }

	public bool OffsetExp(int iExp)
	{
		int iMaxLevel = ExpTable.GetInst().GetPlayerMaxLevel();
		// At the maximum level experience is not added at all and no level-up is reported.
		if(m_iLevel == iMaxLevel) return false;
		
		m_iExp += iExp;
		int iMaxExp = GetExpMax();
		// At most one level is gained per call. With level 3, exp 80, max 100 and +50, exp becomes
		// 130, the level becomes 4, exp becomes 30, and true is returned. A gain that passes
		// several thresholds still advances only one level and leaves the remainder in m_iExp.
		if (m_iExp >= iMaxExp)
		{
			m_iLevel++;
			m_iExp -= iMaxExp;
			return true;
		}
		
		return false;
	}

	public void ClearSpecialItem()
	{
		m_iSpecialItemId = 0;
	}

	public void OffsetTotalScore(int iPoint)
	{
		m_iTotalScore += iPoint;
	}

	public int GetSpecialItemId() { return m_iSpecialItemId; }
	public PetOwn GetCurPet() { return m_pCurPet; }
    public Dictionary<int, PetOwn> GetPetMap() { return m_kPetMap; }
    public Dictionary<int, EquipmentOwn> GetEquipedMap() { return m_kEquipedMap; }

	/// <summary>
	/// Parses the error reply so SubUtil.FailCheckLog can examine and log any failure it carries.
	/// </summary>
	public void WebRequestNetError(WWW pReq, string strApi)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pResult = (JsonObjectCollection)pParser.Parse(pReq.text);

		if (SubUtil.FailCheckLog(pResult))
			return;
	}

	public void WebRequestError(WWW pReq, string strApi)
	{
	}

	// SHOP_BUY_SPECIAL_API
	public bool ParseShopBuySpecial(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;
		
		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		
		JsonObjectCollection pUserData = (JsonObjectCollection)pData["user"];
		// Gold and gem are replaced with the server totals, not adjusted by a local cost.
		m_iGold = int.Parse(pUserData["gold"].GetValue().ToString());
		m_iGem = int.Parse(pUserData["gem"].GetValue().ToString());

		// Held until ClearSpecialItem resets it to zero.
		m_iSpecialItemId = int.Parse(pData["specialItemCsvId"].GetValue().ToString());
		return true;
	}
	
	// SHOP_BUY_GEM_API
	public bool ParseShopBuyGem(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;
		
		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		
		JsonObjectCollection pUserData = (JsonObjectCollection)pData["user"];
		// Only gem is updated; gold is left as cached.
		m_iGem = int.Parse(pUserData["gem"].GetValue().ToString());
		
		return true;
	}

	//  MARKET_BUY_API
	public bool ParseMarketBuyData(string strJsonData, out int iFailedType)
	{
		MonoBehaviour.print(strJsonData);
		
		// Starts at -1 and is not changed afterwards, so callers always receive -1.
		iFailedType = -1;
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;
		
		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		
		JsonObjectCollection pItem = (JsonObjectCollection)pData["item"];
		return true;
	}

    // SHOP_BUY_API
	public bool ParseShopBuyData(string strJsonData, out int iPickedCharId)
	{
        MonoBehaviour.print(strJsonData);
		
		// Stays 0 when the reply fails, so callers can tell that no character was picked.
		iPickedCharId = 0; 
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;
		
		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		
		JsonObjectCollection pCharacter = (JsonObjectCollection)pData["character"];
		
		int iCharCsvId = int.Parse(pCharacter["characterCsvId"].GetValue().ToString());
		int iCount = int.Parse(pCharacter["cnt"].GetValue().ToString());

		// The pick count is raised locally, and the quest check sees the new total before the
		// reply is applied to the character list.
		m_iCharPickCnt++;
		QuestTable.GetInst().QuestCheckPickCnt(m_iCharPickCnt);

		// An owned character takes the server's count; an unowned one is created with that count
		// and added.
		if (GetCharacterOwn(iCharCsvId) != null)
		{
			CharacterOwn pChar = GetCharacterOwn(iCharCsvId);
			pChar.Count = iCount;
		}
		else
		{
			CharacterOwn pCo = new CharacterOwn(CharManager.GetInst().GetCharInfo(iCharCsvId), 1, 1);
			pCo.Count = iCount;
			AddCharOwn(pCo);
		}

		iPickedCharId = iCharCsvId;

		// Quest unlocks in the same reply are applied after the picked character, so an unlocked
		// character that is already owned is not added twice.
		ParseQuestData(pData);

		return true;
	}

	// CHARACTER_SELL_API
	public bool ParseCharSellData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		// Gold is replaced with the server total after the sale.
		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());

		JsonArrayCollection pRemoveCharacter = (JsonArrayCollection)pData["removeCharacterCardIds"];
		// These ids are compared with CharacterOwn.GetId(), the card's unique id, not the
		// character table id used by GetCharacterOwn.
		foreach (JsonStringValue pObj in pRemoveCharacter)
		{
			RemoveCharacter(pObj.Value);
		}

		JsonArrayCollection pRemoveMaterial = (JsonArrayCollection)pData["removeMaterialCardIds"];
		// Material cards are held in the same character list, so they are removed the same way.
		foreach (JsonStringValue pObj in pRemoveMaterial)
		{
			RemoveCharacter(pObj.Value);
		}

		return true;
	}

	// CHARACTER_ADREVIVAL_API
	// CHARACTER_REVIVAL_API
	public bool ParseRevivalData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		JsonObjectCollection pUserData = (JsonObjectCollection)pData["user"];
		// Only the winning streak is restored from the reply; the rest of the cached state is
		// unchanged.
		m_iWinRepeatCnt = int.Parse(pUserData["repeatVictoryCnt"].GetValue().ToString());

		return true;
	}

	// CHARACTER_MOUNT_API
	public bool ParseCharMountData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		// Local state is not touched; the reply is only checked for failure.
		return true;
	}
	
	// CHARACTER_BUY_API
	public bool ParseCharBuyData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;
		
		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		
		JsonObjectCollection pCharacter = (JsonObjectCollection)pData["character"];
		
		int iCharCsvId = int.Parse(pCharacter["characterCsvId"].GetValue().ToString());
		int iCount = int.Parse(pCharacter["cnt"].GetValue().ToString());

		// If this character is already owned, AddCharOwn drops the new object, so the existing
		// entry's Count is not updated from this reply.
		CharacterOwn pCo = new CharacterOwn(CharManager.GetInst().GetCharInfo(iCharCsvId), 1, 1);
		pCo.Count = iCount;
		AddCharOwn(pCo);

		ParseQuestData(pData);
		
		return true;
	}

	// PET_BUY_API
	public bool ParsePetBuyData(string strJsonData)
	{
		MonoBehaviour.print(strJsonData);
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		JsonObjectCollection pUserData = (JsonObjectCollection)pData["user"];
		m_iGold = int.Parse(pUserData["gold"].GetValue().ToString());
		m_iGem = int.Parse(pUserData["gem"].GetValue().ToString());

		JsonObjectCollection pPetTable = (JsonObjectCollection)pData["pet"];
		string strPetId = pPetTable["_id"].GetValue().ToString();
		int iPetCsvId = int.Parse(pPetTable["petCsvId"].GetValue().ToString());
		int iLevel = int.Parse(pPetTable["level"].GetValue().ToString());
        
        // AddPetOwn throws ArgumentException if a pet of the same table id or the same unique id
        // is already cached.
        AddPetOwn(PetManager.GetInst().GetPetInfo(iPetCsvId), strPetId, iLevel);

		return true;
	}

	// PET_MOUNT_API
	public bool ParsePetMountData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		// Only the failure check runs; the cached current pet is not changed here.
		return true;
	}

	// REWARD_END_API
	public bool ParseRewardData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);
		
		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		JsonObjectCollection pUserData = (JsonObjectCollection)pData["user"];
		
		int iGold = int.Parse(pUserData["gold"].GetValue().ToString());
		// Cached gold stays as it is; the difference is held as the adder. For example cached 1000
		// and server 1250 give an adder of 250, applied later by GoldAdderCalc.
		SetGoldAdder(iGold - m_iGold);
		m_iTotalScore = int.Parse(pUserData["rankPoint"].GetValue().ToString());
		m_iLoseCount = int.Parse(pUserData["loseCnt"].GetValue().ToString());
		m_iWinCount = int.Parse(pUserData["victoryCnt"].GetValue().ToString());

		ParseQuestData(pData);

		// The "reviewStep" preference is set to 1 when the fifth game ends, and reset from 3 to 1
		// when the fifteenth game ends; other totals leave it alone.
		if(m_iLoseCount + m_iWinCount == 5)
		{
			PlayerPrefs.SetInt("reviewStep", 1);
		}
		else if(m_iLoseCount + m_iWinCount == 15)
		{
			if(PlayerPrefs.GetInt("reviewStep") == 3)
			{
				PlayerPrefs.SetInt("reviewStep", 1);
			}
		}

		return true;
	}

	public int GetTotalGameCount()
	{
		// Counts wins plus losses as of the last reward or login data; nothing else here changes
		// these counts.
		return m_iLoseCount + m_iWinCount;
	}

	// EQUIP_MOUNT_API
	public bool ParseEquipMountData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		// The cached slot map is not changed here; SetupEquipment is the local way to change it.
		return true;
	}

	// PET_UP_API
	public bool ParsePetUpData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
				
		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());
		JsonObjectCollection pTablePet = (JsonObjectCollection)pData["pet"];
		string strPetId = pTablePet["_id"].GetValue().ToString();
		int iLevel = int.Parse(pTablePet["level"].GetValue().ToString());

        // The pet is found by unique id; an unknown id makes the Dictionary indexer throw
        // KeyNotFoundException.
        PetOwn pPo = m_kPetIdMap[strPetId];
        pPo.SetLevel(iLevel);
		
		return true;
	}

	// EQUIP_SELL_API
	public bool ParseEquipSellData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
				
		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());

		JsonArrayCollection pSell = (JsonArrayCollection)pData["removeEquipIds"];
		// RemoveEquip also clears each sold item from its slot and from the id map.
		foreach (JsonStringValue pObj in pSell)
		{
			RemoveEquip(pObj.Value);
		}

		return true;
	}

	// EQUIP_UP_API
	public bool ParseEquipUpData(string strJsonData, out bool isSuccess)
	{
		isSuccess = false;
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
				
		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());
		// Success is decided by the value's text form being exactly "True".
		isSuccess = (pData["isSuccess"].GetValue().ToString() == "True") ? true : false;

		string strMaterial = pData["removeEquipId"].GetValue().ToString();
		// The material item is consumed whether or not the upgrade succeeded.
		RemoveEquip(strMaterial);

		if (isSuccess)
		{
			// On success the upgraded item's level is updated through the id map, which throws if
			// the id is not cached.
			JsonObjectCollection pObjEquipment = (JsonObjectCollection)pData["equip"];
			string strId = pObjEquipment["_id"].GetValue().ToString();
			int iLevel = int.Parse(pObjEquipment["level"].GetValue().ToString());
			
			EquipmentOwn pEo = m_kEquipIdMap[strId];
			pEo.SetLevel(iLevel);
		}
		return true;
	}

	// CHARACTER_UP_API
	public bool ParseCharUpData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
				
		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());

		JsonObjectCollection pObjCharacter = (JsonObjectCollection)pData["characterCard"];
		int iLevel = int.Parse(pObjCharacter["level"].GetValue().ToString());
		int iExp = int.Parse(pObjCharacter["exp"].GetValue().ToString());
		
		JsonArrayCollection pRemoveCharacter = (JsonArrayCollection)pData["removeCharacterCardIds"];
		// The same removal as ParseCharSellData, but the ids are read through GetValue, so the
		// array elements are handled as plain JsonObject.
		foreach (JsonObject pObj in pRemoveCharacter)
		{
			RemoveCharacter(pObj.GetValue().ToString());
		}

		JsonArrayCollection pRemoveMaterial = (JsonArrayCollection)pData["removeMaterialCardIds"];
		foreach (JsonObject pObj in pRemoveMaterial)
		{
			RemoveCharacter(pObj.GetValue().ToString());
		}

		return true;
	}

	// PET_SELL_API
	public bool ParsePetSellData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		m_iGold = int.Parse(pData["userGold"].GetValue().ToString());
		string strMyPetId = pData["removePetId"].GetValue().ToString();

		// RemovePet clears the current pet first when it is the one being sold.
		RemovePet(strMyPetId);

		return true;
	}

	// PET_CARD_API
	public bool ParsePetData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		// Both pet maps are emptied before rebuilding, so the reply's "pets" array becomes the
		// complete list.
		m_kPetMap.Clear();
		m_kPetIdMap.Clear();

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		JsonArrayCollection pPets = (JsonArrayCollection)pData["pets"];
		foreach(JsonObject obj in pPets)
		{
			JsonObjectCollection pPet = (JsonObjectCollection)obj;
			string strId = pPet["_id"].GetValue().ToString();
			int iPetCsvId = int.Parse(pPet["petCsvId"].GetValue().ToString());
			int iLevel = int.Parse(pPet["level"].GetValue().ToString());
			PetOwn pPetOwn = AddPetOwn(PetManager.GetInst().GetPetInfo(iPetCsvId), strId, iLevel);
			// The current pet is set only when an id matches; if none does, m_pCurPet keeps its
			// earlier reference.
			if (strId == m_strMountPetId)
				m_pCurPet = pPetOwn;
		}

		return true;
	}

	/// <summary>
	/// The id map's Add throws ArgumentException on a repeated unique id, so each item can be added
	/// only once.
	/// </summary>
	private void AddEquipOwn(EquipmentOwn pEquipOwn)
	{
		m_kEquipList.Add(pEquipOwn);
		m_kEquipIdMap.Add(pEquipOwn.GetId(), pEquipOwn);
        pEquipOwn.SetNewBadge(true);
	}

	private void AddCharOwn(CharacterOwn pCharOwn)
	{
        // Ownership is checked by character table id, so a second object for the same character is
        // ignored.
        if (GetCharacterOwn(pCharOwn.GetChar().GetId()) == null)
        {
		    m_kCharList.Add(pCharOwn);
        }
    }

	private PetOwn AddPetOwn(Pet pPet, string strUniqueId, int iLevel)
	{
		// The same PetOwn goes into both maps, so changes made through either map are seen by
		// both.
		PetOwn pPo = new PetOwn(pPet, iLevel);
		pPo.SetId(strUniqueId);
		m_kPetMap.Add(pPet.GetId(), pPo);
		m_kPetIdMap.Add(strUniqueId, pPo);
		return pPo;
	}

	// EQUIPMENT_CARD_API
	public bool ParseEquipData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		// All three equipment collections are emptied together, so the list and the maps match
		// after the rebuild.
		m_kEquipedMap.Clear();
		m_kEquipList.Clear();
		m_kEquipIdMap.Clear();

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		JsonArrayCollection pEquips = (JsonArrayCollection)pData["equips"];
		foreach(JsonObject obj in pEquips)
		{
			JsonObjectCollection pEquip = (JsonObjectCollection)obj;

			string strIdUnique = pEquip["_id"].GetValue().ToString();
			int iId = int.Parse(pEquip["equipCsvId"].GetValue().ToString());
			int iLevel = int.Parse(pEquip["level"].GetValue().ToString());
			EquipmentOwn pEo = new EquipmentOwn(EquipManager.GetInst().GetEquipInfo(iId), iLevel);
			pEo.SetId(strIdUnique);
			m_kEquipIdMap.Add(strIdUnique, pEo);
			m_kEquipList.Add(pEo);
			
			// Each parsed item is checked against every slot in the login mount map, so one item
			// can fill several slots if the map lists it more than once.
			foreach (KeyValuePair<int, string> kvp in m_kMountEquipIdMap)
			{
                if (strIdUnique == kvp.Value)
                {
                    m_kEquipedMap.Add(kvp.Key, pEo);
                }
			}
		}

		return true;
	}
    
    /// <summary>
    /// A new character enters with a count of 1, and is skipped if already owned.
    /// </summary>
    public void AddNewChar(int iCharId)
    {
		CharacterOwn pCo = new CharacterOwn(CharManager.GetInst().GetCharInfo(iCharId), 1, 0);
		pCo.Count = 1;
		AddCharOwn(pCo);    
    }

	// CHARACTER_CARD_API
	public bool ParseCharacterData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
		{
			return false;
		}

		// Only the list is rebuilt; m_pCurChar is reassigned below only when the mounted id
		// matches an entry.
		m_kCharList.Clear();

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		JsonArrayCollection pTableCharacters = (JsonArrayCollection)pData["characters"];
		foreach(JsonObject obj in pTableCharacters)
		{
			JsonObjectCollection pCharTable = (JsonObjectCollection)obj;
			int iId = int.Parse(pCharTable["characterCsvId"].GetValue().ToString());
			int iCnt = int.Parse(pCharTable["cnt"].GetValue().ToString());
			CharacterOwn pCo = new CharacterOwn(CharManager.GetInst().GetCharInfo(iId), 1, 0);
			pCo.Count = iCnt;
			if (iId == m_iMountedCharCsvId) m_pCurChar = pCo;
			m_kCharList.Add(pCo);
		}

		return true;
	}

	// EMOTICON_API
	public bool ParseEmoticonData(string strJsonData)
	{
		return true;
	}

	// TIME_REWARD_API
	public bool ParseTimeRewardData(string strJsonData, out int iRewardGold)
	{
		iRewardGold = 0;
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		iRewardGold = int.Parse(pData["rewardGold"].GetValue().ToString());

		// The server reports the reward itself, so it becomes the adder directly instead of a
		// difference.
		SetGoldAdder(iRewardGold);
		
		ParseQuestData(pData);		
		
		return true;
	}

	// QUEST_REWARD_API
	// ONCE_USER_REWARD_API
	public bool ParseOnceRewardData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		// A non-null "fail" entry returns false straight away, without going through
		// SubUtil.FailCheckLog.
		JsonObjectCollection pFail = (JsonObjectCollection)pReadData["fail"];
		if (pFail != null)
		{
			return false;
		}

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		// The baseline is GetGold, which has the reducer subtracted. For example stored 1000 with
		// reducer 100 and server 1250 give an adder of 350.
		int oldGold = GetInst().GetGold();
		int iRewardGold = int.Parse(pData["userGold"].GetValue().ToString());
		GetInst().SetGoldAdder(iRewardGold - oldGold);
		
		ParseQuestData(pData);
		
		return true;
	}

	private void ParseQuestData(JsonObjectCollection pData)
	{
		// Replies without "clearQuest", or without its "characters" array, change nothing.
		if(pData["clearQuest"] != null)
		{
			JsonObjectCollection pQuest = (JsonObjectCollection)pData["clearQuest"];
			if(pQuest["characters"] != null)
			{
				JsonArrayCollection pTableCharacters = (JsonArrayCollection)pQuest["characters"];
				foreach(JsonObjectCollection pCharTable in pTableCharacters)
				{
					int iCharCsvId = int.Parse(pCharTable["characterCsvId"].GetValue().ToString());					
					
					// Each unlocked id is recorded, given to the player, and the character quest
					// is checked with the list size after the addition.
					GetInst().CharUnlockList.Add(iCharCsvId);
					GetInst().AddNewChar(iCharCsvId);
					QuestTable.GetInst().QuestCheckCharCnt(GetInst().GetCharacterList().Count);
				}
			}
		}
	}

	// AD_REWARD_API
	public bool ParseAdRewardData(string strJsonData)
	{
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse(strJsonData);

		if (SubUtil.FailCheckLog(pReadData))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];

		int iRewardGold = int.Parse(pData["userGold"].GetValue().ToString());
		
		// The adder is the difference from cached gold, as in ParseRewardData.
		SetGoldAdder(iRewardGold - m_iGold);
		
		ParseQuestData(pData);		
		
		return true;
	}

	// LOGIN_API
	public bool ParseLoginData(string strJsonData, out int iFailType, out string strServerMsg)
	{
		MonoBehaviour.print(strJsonData);
		// -1 is the value when parsing gets past the failure check; otherwise FailCheckLog sets it
		// along with the server message.
		iFailType = -1;
		JsonTextParser pParser = new JsonTextParser();
		JsonObjectCollection pReadData = (JsonObjectCollection)pParser.Parse( strJsonData );

		if (SubUtil.FailCheckLog(pReadData, out iFailType, out strServerMsg))
			return false;

		JsonObjectCollection pData = (JsonObjectCollection)pReadData["data"];
		// The login ticket replaces any value set through SetTicket.
		m_strTicket = pData["ticket"].GetValue().ToString();

		JsonObjectCollection pTableUserData = (JsonObjectCollection)pData["user"];
		m_iGold = int.Parse(pTableUserData["gold"].GetValue().ToString());
		m_iTotalScore = int.Parse(pTableUserData["rankPoint"].GetValue().ToString());
		m_iBestScore = int.Parse(pTableUserData["bestRankPoint"].GetValue().ToString());
		m_strShowName = pTableUserData["name"].GetValue().ToString();
		// The naming flag is true only when the server value's text is "1".
		m_isNaming = pTableUserData["isNaming"].GetValue().ToString() == "1" ? true : false;
		m_strId = pTableUserData["srl"].GetValue().ToString();
		m_strChannelId = pTableUserData["channelRefId"].GetValue().ToString();
		m_iWinRepeatCnt = int.Parse(pTableUserData["repeatVictoryCnt"].GetValue().ToString());
		m_iWinRepeatCntMax = int.Parse(pTableUserData["bestRepeatVictoryCnt"].GetValue().ToString());
		
		m_iTimeRewardTime = int.Parse(pTableUserData["timeRewardTime"].GetValue().ToString());
		m_iTimeRewardCnt = int.Parse(pTableUserData["timeRewardCnt"].GetValue().ToString());
		m_iKillCount = int.Parse(pTableUserData["killCnt"].GetValue().ToString());
		m_iAdRewardTime = int.Parse(pTableUserData["adRewardTime"].GetValue().ToString());
		m_iCharPickCnt = int.Parse (pTableUserData["characterGachaCnt"].GetValue().ToString());
		
		JsonArrayCollection pTableItems = (JsonArrayCollection)pData["items"];
		if (pTableItems != null)
		{
			for (int i = 0; i < pTableItems.Count; ++i)
			{
				JsonObjectCollection pEmoticon = (JsonObjectCollection)pTableItems[i];
				int iType = int.Parse(pEmoticon["type"].GetValue().ToString());
				// Only items whose type is 1 are kept, as emoticons; a refId of 0 grants the whole
				// set through AddEmoticon.
				if (iType == 1) // IT_EMOTICON
				{
					GetInst().AddEmoticon(int.Parse(pEmoticon["refId"].GetValue().ToString()));
				}
			}
		}

		// The offset lets server time be estimated later as realtimeSinceStartup plus this delta.
		// For example a server time of 500000 with 20 seconds since startup stores 499980.
		SubUtil.m_iSCDeltaTime = int.Parse(pData["time"].GetValue().ToString()) - (int)Time.realtimeSinceStartup;

        // For channel type 0 the channel id is also saved to PlayerPrefs under "localId".
        if (int.Parse(pTableUserData["channelType"].GetValue().ToString()) == 0)
        {
            PlayerPrefs.SetString("localId", m_strChannelId);
        }

        // 현재 장착 캐릭터를 임시 백업.
        m_iMountedCharCsvId = int.Parse(pTableUserData["mountCharacterCsvId"].GetValue().ToString());
        // The mount ids are stored now and used later, when the pet, character and equipment lists
        // are parsed.
        m_strMountPetId = pTableUserData["mountPetId"].GetValue().ToString();
        m_kMountEquipIdMap.Clear();
        // Each property name in "mountEquipIds" is parsed as a slot number and its value is the
        // equipment's unique id; the map is cleared first so old slots don't remain.
        foreach (JsonObject pSlot in (JsonObjectCollection)pTableUserData["mountEquipIds"]) m_kMountEquipIdMap.Add(int.Parse(pSlot.Name), pSlot.GetValue().ToString());
        m_iEquipMaxCount = int.Parse(pTableUserData["equipMaxCount"].GetValue().ToString());

        // A fresh User replaces UserManager's m_pMe, carrying the server id and the current
        // display name.
        User user = new User();
        user.m_isReady = false;
        user.m_strUniqueId = m_strId;
        user.m_strId = m_strShowName;
        UserManager.GetInst().m_pMe = user;
        return true;
	}

    public void SetNick(string strNick)
    {
        m_strShowName = strNick;
        // Assumes ParseLoginData has already set UserManager's m_pMe, since the name is written
        // through it.
        UserManager.GetInst().m_pMe.m_strId = strNick;
    }

	public int GetLastTimeRewardTime()
	{
		return m_iTimeRewardTime;
	}

	public bool IsNaming()
	{
		return m_isNaming;
	}

	public void SetIsNaming(bool bValue)
	{
		m_isNaming = bValue;
	}
	
	public void SetLastTimeRewardTime(int iTime)
	{
		m_iTimeRewardTime = iTime;
	}

	public int GetLastAdRewardTime()
	{
		return m_iAdRewardTime;
	}
	
	public void SetLastAdRewardTime(int iTime)
	{
		m_iAdRewardTime = iTime;
	}

	public void SetTimeRewardCnt(int iValue)
	{
		m_iTimeRewardCnt = iValue;
	}

	public int GetTimeRewardCnt()
	{
		return m_iTimeRewardCnt;
	}

	public int GetKillCount()
	{
		return m_iKillCount;
	}

	public bool IsExistCharacter(int iId)
	{
		// Linear search by character table id over the owned list.
		foreach (CharacterOwn c in m_kCharList)
		{
			if (c.GetChar().GetId() == iId)
			{
				return true;
			}
		}

		return false;
	}

	public int GetEquipMaxCount()
	{
		return m_iEquipMaxCount;
	}

	public void RemoveEquiped(EquipmentOwn pEquip)
	{
		// The loop stops after the first matching slot, because removing from the dictionary while
		// enumeration continues would make the enumerator throw.
		foreach (KeyValuePair<int, EquipmentOwn> kvp in m_kEquipedMap)
		{
			if (kvp.Value == pEquip)
			{
				m_kEquipedMap.Remove(kvp.Key);
				break;
			}
		}
	}

	private void RemoveCharacter(string strId)
	{
		// Matches the card's unique id; the break leaves the loop before the changed list is
		// enumerated again.
		foreach (CharacterOwn co in m_kCharList)
		{
			if (co.GetId() == strId)
			{
				m_kCharList.Remove(co);
				break;
			}
		}
	}

	private void RemoveEquip(string strId)
	{
		// The item is removed from the list and from its slot; the id map entry is removed
		// afterwards even when no list entry matched.
		foreach (EquipmentOwn eo in m_kEquipList)
		{
			if (eo.GetId() == strId)
			{
				m_kEquipList.Remove(eo);
				RemoveEquiped(eo);
				break;
			}
		}
		m_kEquipIdMap.Remove(strId);
	}

	private void RemovePet(string strId)
	{
		// The current pet is cleared first so it doesn't keep pointing at a removed pet.
		if (m_pCurPet != null && m_pCurPet.GetId() == strId) m_pCurPet = null;

		// An unknown id makes the Dictionary indexer throw KeyNotFoundException.
		PetOwn pPo = m_kPetIdMap[strId];
		m_kPetMap.Remove(pPo.GetPet().GetId());
		m_kPetIdMap.Remove(strId);
	}

	public void SetupEquipment(int iSlot, EquipmentOwn pEquip)
	{
		// Only one item per series can be equipped. For example, if slot 2 holds series 5 and a
		// series 5 item is set in slot 3, slot 2 is emptied. Whatever was in the target slot is
		// overwritten.
		foreach (KeyValuePair<int, EquipmentOwn> kvp in m_kEquipedMap)
		{
			if (kvp.Value.GetEquip().GetSeriesNo() == pEquip.GetEquip().GetSeriesNo())
			{
				RemoveEquiped(kvp.Value);
				break;
			}
		}
		m_kEquipedMap[iSlot] = pEquip;
	}

	public void SetCurCharacter(int iCharId)
	{
		// The loop doesn't stop at a match, so the last matching entry wins; with no match the
		// current character stays as it was.
		foreach (CharacterOwn co in m_kCharList)
		{
			if (co.GetChar().GetId() == iCharId)
			{
				SetCurCharacter(co);
			}
		}
	}

    public CharacterOwn GetCharacterOwn(int iCharId)
    {
        foreach (CharacterOwn co in m_kCharList)
		{
			// Returns the first entry with this table id, or null when it isn't owned.
			if(co.GetChar().GetId() == iCharId)
			{
                return co;
			}
		}

		return null;
    }

	public CharacterOwn GetCurCharacter()
	{
		return m_pCurChar;
	}

	public List<CharacterOwn> GetCharacterList()
	{
		return m_kCharList;
	}

	public void AddEmoticon(int iId)
	{
		// An id of 0 adds ids 1 through 12. Ids already in the list are not checked for, so
		// repeats can appear.
		if (iId == 0)
		{
			for (int i = 1; i <= 12; ++i)
			{
				m_kEmoticonList.Add(i);
			}

			return;
		}

		m_kEmoticonList.Add(iId);
	}

	public bool HasEmoticon(int iId)
	{
		if (iId == 0)
		{
			// Id 0 asks whether ids 1 up to one less than the info map's count are all owned. For
			// example a map of 13 entries checks ids 1 through 12.
			for (int i = 1; i < EmoticonManager.GetInst().GetEmoticonInfoMap().Count; ++i) 
			{
				if (!m_kEmoticonList.Contains(i)) return false;
			}

			return true;
		}

		return m_kEmoticonList.Contains(iId);
	}

	public List<EquipmentOwn> GetEquipList()
	{
		return m_kEquipList;
	}

	public bool isCheckGold(int iGold)
	{
		// Gold is checked net of the reducer, while gem and heart below are checked against the
		// raw fields.
		if(GetGold() < iGold)
			return false;

		return true;
	}
	
	public bool isCheckGem(int iGem)
	{
		if(m_iGem < iGem)
			return false;

		return true;
	}
	
	public bool isCheckHeart(int iHeart)
	{
		if(m_iHeart < iHeart)
			return false;

		return true;
	}

	public void SetGoldReducer(int iGold)
	{
		m_iGoldReducer = iGold;
	}

	public void SetGoldAdder(int iGold)
	{
		m_iGoldAdder = iGold;
	}

	public int GetGoldAdder()
	{
		return m_iGoldAdder;
	}

	public void GoldAdderCalc()
	{
		// Applies the pending change once and resets it, so a second call adds nothing.
		m_iGold += m_iGoldAdder;
		m_iGoldAdder = 0;
	}

	public void RefreshStatusBar()
	{
		// Assumes a scene object named "PlayerStatus" with these named children exists; the
		// chained lookups have no null checks.
		GameObject pGo = GameObject.Find("PlayerStatus");
		UILabel pLevel = pGo.transform.FindChild("LevelLabel").GetComponent<UILabel>();
		pLevel.text = string.Empty + GetLevel();
		UILabel pGold = pGo.transform.FindChild("GoldLabel").GetComponent<UILabel>();
		pGold.text = SubUtil.GetCommaNum(GetGold());
		UILabel pGem = pGo.transform.FindChild("GemLabel").GetComponent<UILabel>();
		pGem.text = SubUtil.GetCommaNum(GetGem());
		UIProgressBar pBar = pGo.transform.FindChild("ExpBarBg").GetComponent<UIProgressBar>();
		// Float division, so an experience maximum of zero gives infinity or NaN rather than an
		// exception.
		pBar.value = (float)GetExp() / (float)GetExpMax();

		// The count is capped at five icons; Heart1 through HeartN are shown and the rest are
		// hidden.
		int iHeart = (GetHeart() > 5) ? 5 : GetHeart();
		for (int i = 0; i < 5; ++i) {
			GameObject pHeart = pGo.transform.FindChild("Hearts").FindChild("Heart" + (i + 1)).gameObject;
			
			if (i < iHeart)
			{
				pHeart.SetActive(true);
			} else {
				pHeart.SetActive(false);
			}
		}
	}
}
