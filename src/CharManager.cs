/*
 * Loads the character, character-grade and material-grade tables from semicolon-separated text
 * assets in Resources when the singleton is first built. It then serves lookups, random
 * purchasable picks and cached prefab loads. The constructor runs the three loaders in order, and
 * each fills its own dictionary; grade data is stored as struct values keyed by the number
 * SubUtil.Grade2Num returns. Resource getters load on the first request and reuse the cached
 * Object after that. PickRandomCharId needs SetRandomSeed to have been called first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharManager
{
	static CharManager m_pInst = null;
	
	/// <summary>
	/// Kept separate from m_kCharResMap because the same character name maps to a different asset
	/// path here (ch_&lt;name&gt;_base).
	/// </summary>
	Dictionary<string, Object> m_kCharBaseResMap;
	Dictionary<string, Object> m_kCharResMap;
	Dictionary<int, Character> m_kCharInfoMap;
	/// <summary>
	/// Created only by SetRandomSeed and null until then, so PickRandomCharId throws
	/// NullReferenceException if it is called earlier.
	/// </summary>
	System.Random m_pRandom;
	
	Dictionary<int, CharGradeData> m_kCharGradeMap;
	Dictionary<int, MaterialGradeData> m_kMaterialGradeMap;
	
	public CharManager()
	{
		m_kCharResMap = new Dictionary<string, Object>();
		m_kCharBaseResMap = new Dictionary<string, Object>();
		m_kCharInfoMap = new Dictionary<int, Character>();
		m_kCharGradeMap = new Dictionary<int, CharGradeData>();
		m_kMaterialGradeMap = new Dictionary<int, MaterialGradeData>();
		
		LoadCharacterGradeCsv();
		LoadMaterialGradeCsv();
		LoadCharacterCsv();
	}
	
	public static CharManager GetInst()
	{
		if ( m_pInst == null )
		{
			m_pInst = new CharManager();
		}
		return m_pInst;
	}
	
	void LoadCharacterGradeCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/character_card_grade" );
		string strLines = pTextAsset.text;
		// Splits on '\n' only, so a file saved with "\r\n" leaves a '\r' on the last field of each
		// line, which is trimmed below. Row 0 is the header, and fieldMap gives the column index
		// for each name, so columns can be reordered in the file.
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			// A blank line, including the one after a trailing newline, splits into a single empty
			// field and is skipped here.
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0)
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iGrade = SubUtil.Grade2Num(strElemList[fieldMap["grade"]]);
			int iSlot = int.Parse(strElemList[fieldMap["equipSlotCnt"]] );
			int iMaxLevel = int.Parse(strElemList[fieldMap["maxLevel"]]);
			int iExp = int.Parse(strElemList[fieldMap["exp"]]);
			int iSellGold = int.Parse(strElemList[fieldMap["sellGold"]]);
			int iUpgradeGold = int.Parse(strElemList[fieldMap["upgradeGoldPerExp"]]);
			
			// Uses indexer assignment, so a repeated grade overwrites the earlier row instead of
			// throwing.
			m_kCharGradeMap[iGrade] = new CharGradeData( iSlot,  iMaxLevel, iExp,  iSellGold, iUpgradeGold);
		}
	}
	
	void LoadMaterialGradeCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/material_card_grade" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0)
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iGrade = SubUtil.Grade2Num(strElemList[fieldMap["grade"]]);
			int iExp = int.Parse(strElemList[fieldMap["exp"]]);
			int iSellGold = int.Parse(strElemList[fieldMap["sellGold"]]);
			int iUpgradeGold = int.Parse(strElemList[fieldMap["upgradeGold"]]);
			
			m_kMaterialGradeMap[iGrade] = new MaterialGradeData( iExp,  iSellGold, iUpgradeGold);
		}
	}
	
	void LoadMaterialCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/material_card" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0)
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iId = int.Parse(strElemList[fieldMap["id"]]);
			string strResName = strElemList[fieldMap["resName"]];
			string strName = strElemList[fieldMap["name"]];
			int iGrade = SubUtil.Grade2Num(strElemList[fieldMap["grade"]]);
		}
	}

	void LoadCharacterCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/character" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0 )
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iId = int.Parse(strElemList[fieldMap["id"]]);
			string strResName = strElemList[fieldMap["resName"]];
			int rate = int.Parse(strElemList[fieldMap["rate"]]);
			// InvariantCulture makes "1.99" parse the same way on devices whose locale uses a
			// comma as the decimal separator.
			float priceGoogle = float.Parse(strElemList[fieldMap["buyCashGoogle"]], System.Globalization.CultureInfo.InvariantCulture);
			float priceApple = float.Parse(strElemList[fieldMap["buyCashApple"]], System.Globalization.CultureInfo.InvariantCulture);
			// Only the id, the resource name and the two prices come from the file; the other
			// constructor arguments are fixed values.
			Character character = new Character(iId, 1, strResName, string.Empty, string.Empty, 1, 1, 1, null, priceGoogle, priceApple );
			m_kCharInfoMap[iId] = character;
		}
	}
	
	public void SetRandomSeed(int iSeed)
	{
		m_pRandom = new System.Random( iSeed );
	}
	
	//구입가능 캐릭터
	public int PickRandomCharId()
	{
		while(true)
		{
			int iRandom = m_pRandom.Next(0, m_kCharInfoMap.Count);
			int iChoiceNo = 0;
			
			foreach( KeyValuePair<int, Character> kPair in m_kCharInfoMap )
			{
				if( iRandom == iChoiceNo )
				{
					if( kPair.Value.GetPriceByApple() > 0 && kPair.Value.GetPriceByGoogle() > 0 )
						return kPair.Key;
					break;
				}
				iChoiceNo++;
			}
		}
	}
	
	public Dictionary<int, Character> GetCharMap()
	{
		return m_kCharInfoMap;
	}
	
	public Object GetCharObj(string name)
	{
		// A null result from a missing asset is cached too, so later calls return null without
		// trying Resources.Load again.
		if ( !m_kCharResMap.ContainsKey(name) )
		{
			m_kCharResMap[name] = Resources.Load("Maps/char/" + name + "/" + name);
		}
		return m_kCharResMap[name];
	}
	
	public Object GetCharBaseObj(string name)
	{		
		if ( !m_kCharBaseResMap.ContainsKey(name) )
		{
			m_kCharBaseResMap[name] = Resources.Load("Maps/char/" + name + "/ch_" + name + "_base");
		}
		return m_kCharBaseResMap[name];
	}
	
	public Character GetCharInfo(int iId)
	{
		if ( m_kCharInfoMap.ContainsKey(iId) )
		{
			return m_kCharInfoMap[iId];
		}
		return null;
	}
	
	public MaterialGradeData GetMaterialGradeData(int iGrade)
	{
		// Throws KeyNotFoundException for a grade not in the table. The struct is returned by
		// value, so changing the copy leaves the stored entry unchanged.
		return m_kMaterialGradeMap[iGrade];
	}
	
	public CharGradeData GetCharGradeData(int iGrade)
	{
		return m_kCharGradeMap[iGrade];
	}
	
	/// <summary>
	/// Per-grade values from character_card_grade, in constructor order: equip slot count, max
	/// level, exp, sell gold and upgrade gold per exp.
	/// </summary>
	public struct CharGradeData
	{
		public int m_iSlotCount;
		public int m_iMaxLevel;
		public int m_iExp;
		public int m_iSellGold;
		public int m_iUpgradeGold;
		
		public CharGradeData(int iSlot, int iLevel, int iExp, int iSellGold, int iUpgradeGold) {
			m_iSlotCount = iSlot;
			m_iMaxLevel = iLevel;
			m_iExp = iExp;
			m_iSellGold = iSellGold;
			m_iUpgradeGold = iUpgradeGold;
		}
	}
	
	public struct MaterialGradeData
	{
		public int m_iExp;
		public int m_iSellGold;
		public int m_iUpgradeGold;
		
		public MaterialGradeData(int iExp, int iSellGold, int iUpgradeGold) {
			m_iExp = iExp;
			m_iSellGold = iSellGold;
			m_iUpgradeGold = iUpgradeGold;
		}
	}
}
